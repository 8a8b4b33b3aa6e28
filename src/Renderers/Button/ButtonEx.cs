namespace WeltaRa.Zeta.Renderers.Button {
	/// <summary>
	/// The popups' button; their styles set Button's own border width, radius and colour on it.
	/// </summary>
	public class ButtonEx : Xamarin.Forms.Button {
	}
}
