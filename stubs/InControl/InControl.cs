// Stand-in for the InControl input library (InControl): an action set with the device that
// drives it (null for keyboard and mouse).
namespace InControl
{
    public class InputDevice
    {
    }

    public abstract class PlayerActionSet
    {
        public InputDevice Device { get; set; }
    }
}
