// Stand-in for the Windows7.Sensors library (the Windows 7 sensor platform interop), which no
// registry serves. The sensor platform is a device: this stand-in has no sensor to announce, so
// SensorEnter is never raised.
namespace Windows7.Sensors
{
    public enum SensorState
    {
        Ready
    }

    public delegate void SensorEnterEventHandler(Sensor sensor, SensorState state);

    public class Sensor
    {
        public string FriendlyName { get; private set; }
    }

    public static class SensorManager
    {
#pragma warning disable 67
        public static event SensorEnterEventHandler SensorEnter;
#pragma warning restore 67
    }
}
