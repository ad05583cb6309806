/*
 * Event handler signature carrying the sender and a ToolModelChangedArgs.
 */
namespace SyreLio.Tuner.Model
{
    public delegate void ToolModelChangedHandler(object sender, ToolModelChangedArgs args);
}
