/*
 * Contract for controls driven by raw pointer ids and points: down, move and up calls, plus popup
 * and element checks.
 */
using System.Windows;
using System.Windows.Controls;

namespace mivaVel.Legacy
{
	public interface MultiTouchClient 
	{
		PointerType OnPointerDown( int ID, Point pt );
		PointerType OnPointerMove( int ID, Point pt, bool bStillInControl );
		void OnPointerUp( int ID, Point pt, bool bStillInControl );
		UIElement GetRelatedUIElement();
		bool IsContactOnPopup(Point ptScreen);
		bool HandlesElement(UIElement el);
	}
}
