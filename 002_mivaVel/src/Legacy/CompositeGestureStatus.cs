using System.Windows;

// A delegate needs to be declared as a type. This is the declaration for 
// a delegate to the event handler.
namespace mivaVel.Legacy {
	/// <summary>
	/// Receives every contact of a composite gesture as one array, with no sender.
	/// </summary>
	public delegate void CompositeContactEventHandler(ContactEventArgs[] contacts);

	public delegate bool MPDocumentCameraButtonClickHandler( object source );
	public delegate bool DraggableButtonDownHandler( object source);
	public delegate bool DraggableButtonUpHandler(object source); 
}
