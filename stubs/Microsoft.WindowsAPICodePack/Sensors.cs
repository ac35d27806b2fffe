// Stands in for the Windows API Code Pack's sensor classes. The ambient light sensor is a device
// reached through the Windows Sensor platform, which is not here: no sensor is ever found, so
// Value stays null and PropertyChanged is never raised.
using System.ComponentModel;

namespace Microsoft.WindowsAPICodePack.Sensors
{
	/// <summary>
	/// The machine's ambient light sensor.
	/// </summary>
	public sealed class AmbientLightSensor
	{
		private AmbientLightSensor()
		{
		}
	}

	/// <summary>
	/// A light level read from an ambient light sensor.
	/// </summary>
	public sealed class LuminousIntensity
	{
		internal LuminousIntensity(float intensity)
		{
			Intensity = intensity;
		}

		/// <summary>
		/// The light level in lux.
		/// </summary>
		public float Intensity { get; private set; }
	}

	/// <summary>
	/// Follows the first sensor of type <typeparamref name="TSensor"/> and reports each new
	/// reading through <see cref="Value"/> and <see cref="PropertyChanged"/>.
	/// </summary>
	public class SensorHelper<TSensor, TValue> : INotifyPropertyChanged
		where TSensor : class
		where TValue : class
	{
		/// <summary>
		/// The last reading, or null while no sensor has reported.
		/// </summary>
		public TValue Value { get; private set; }

#pragma warning disable 67
		public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore 67

		/// <summary>
		/// Looks for a sensor to follow. Without the sensor platform none is found, and the helper
		/// stays silent.
		/// </summary>
		public void Initialize()
		{
			Value = null;
		}
	}
}
