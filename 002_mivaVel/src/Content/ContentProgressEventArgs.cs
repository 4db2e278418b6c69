/*
 * Declares the handler signature for content progress events, taking sender and
 * ContentProgressEventArgs.
 */
namespace mivaVel.Content
{
    public delegate void ContentProgressEventHandler(object sender, ContentProgressEventArgs e);
}
