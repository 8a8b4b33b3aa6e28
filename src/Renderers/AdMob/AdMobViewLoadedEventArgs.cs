/*
 * Carries the width and height passed to AdMobView.OnAdMobViewLoaded on to AdMobViewLoaded
 * handlers.
 */
using System;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.AdMob
{
	public class AdMobViewLoadedEventArgs : EventArgs
	{
		public float Width { get; set; }
		public float Height { get; set; }
		public AdMobViewLoadedEventArgs(float width, float height)
		{
			Width = width;
			Height = height;
		}
	}
}
