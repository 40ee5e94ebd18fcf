using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The production clock's source, held as the Description text of a ClockSourceType.
	/// </summary>
	public class ProductionClockModel : INotifyPropertyChanged
	{
		private string m_clock_type = GetDescription(ClockSourceType.eSystemclock);

		public string ClockType
		{
			get => m_clock_type;
			set { m_clock_type = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ClockType))); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The value of enum T whose Description (or name) is description; default(T) if none.
		/// </summary>
		public static T GetValueFromDescription<T>(string description) where T : struct
		{
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				DescriptionAttribute attr = field.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
				if ((attr != null && attr.Description == description) || field.Name == description)
					return (T)field.GetValue(null);
			}
			return default(T);
		}

		public static string GetDescription(Enum value)
		{
			FieldInfo field = value.GetType().GetField(value.ToString());
			DescriptionAttribute attr = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
			return attr?.Description ?? value.ToString();
		}
	}
}
