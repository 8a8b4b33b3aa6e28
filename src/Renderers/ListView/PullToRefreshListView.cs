/*
 * Declares the handler signature for a long click on a list item.
 */
using System;

using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.ListView
{
    public delegate void ListViewLongClicked(object sender, Object item);
}
