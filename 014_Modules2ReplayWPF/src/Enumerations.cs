using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;
using System.Collections.ObjectModel;
using System.Net.Sockets;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Fade state of a fader; the fading values are the transitions between Off and On.
	/// </summary>
	public enum FaderState
	{
		Unknown,
		Off,
		On,
		FadingOn,
		FadingOff
	}

	public enum ManualMode
	{
		OFF, PTZ, AUTO, EXPLICIT_ON
	}

	public enum VuScaleType
	{
		dBVU,
		dBFS,
		dBU
	}

	public enum PtzControlMode
	{
		NONE = 0,
		TOUCH = 1,
		PAN_SCAN = 2
	}

	public enum PreviewWindowHorizontalOrientation
	{
		Normal = 0,
		Flipped,
	}

	/// <summary>
	/// Value equals zero-based input index, with the system clock at -1, so casting an input index
	/// gives its embedded timecode source.
	/// </summary>
	public enum ClockSourceType
	{
		/// <summary>
		/// Internal clock, from application.
		/// </summary>
		[Description("System clock")]
		eSystemclock = -1,

		/// <summary>
		/// Use timecode embedded in input 1.
		/// </summary>
		[Description("Input 1 Embedded")]
		eInputEmbedded_1 = 0, // 0

		/// <summary>
		/// Use timecode embedded in input 2.
		/// </summary>
		[Description("Input 2 Embedded")]
		eInputEmbedded_2, // 1

		/// <summary>
		/// Use timecode embedded in input 3.
		/// </summary>
		[Description("Input 3 Embedded")]
		eInputEmbedded_3, // 2

		/// <summary>
		/// Use timecode embedded in input 4.
		/// </summary>
		[Description("Input 4 Embedded")]
		eInputEmbedded_4, // 3

		/// <summary>
		/// Use timecode embedded in input 5.
		/// </summary>
		[Description("Input 5 Embedded")]
		eInputEmbedded_5, // 4

		/// <summary>
		/// Use timecode embedded in input 6.
		/// </summary>
		[Description("Input 6 Embedded")]
		eInputEmbedded_6, // 5

		/// <summary>
		/// Use timecode embedded in input 7.
		/// </summary>
		[Description("Input 7 Embedded")]
		eInputEmbedded_7, // 6

		/// <summary>
		/// Use timecode embedded in input 8.
		/// </summary>
		[Description("Input 8 Embedded")]
		eInputEmbedded_8, // 7
	}

	[Serializable()]
	public struct TrackNo_InputNo_Pair
	{
		public int m_track_no;
		public int m_input_no;
	}

	// defined in Tweener.h
	public enum FrameRateValueType : uint		// the numbering must be continuous
	{
		frv_Invalid = 0,		// should not happen

		// FILM FORMAT
		frv_Film_NTSC = 1,		// 23.976 FPS
		frv_Film = 2,			// 24 FPS

		// TV FORMAT
		frv_PAL25 = 3,			// 25 FPS
		frv_NTSC = 4,			// 29.97 FPS

		// VIDEO FORMAT
		frv_30FPS = 5,			// 30 FPS
		frv_PAL50 = 6,			// 50 FPS
		frv_NTSC60 = 7,			// 59.94 FPS
		frv_60FPS = 8			// 60 FPS
	}

	public enum WheelStates
	{
		Jogging, Shuttling
	}

	/// <summary>
	/// Fixed 28-byte layout with explicit offsets so it matches a native record byte for byte;
	/// fields must not be moved or resized.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MovItem2
	{
		[FieldOffset(0)]
		public UInt64 offset;
		[FieldOffset(8)]
		UInt64 frame_no;
		[FieldOffset(16)]
		Int64 timecode;
		[FieldOffset(24)]
		UInt32 size;
	}

	/// <summary>
	/// Index items order against each other and expose presentation and timecode stamps.
	/// </summary>
	internal interface IIndexItem: IComparable, IComparable<IIndexItem>
	{
		Int64 PTS { get; }
		Int64 TimeCode { get; }
	}
	
	public interface IVolumeController : INotifyPropertyChanged
	{
		double MinimumVolume { get; }
		double MaximumVolume { get; }
		double DefaultVolume { get; }

		double CurrentVolume { get; set; }

		bool Mute { get; set; }

		bool CanChangeVolume { get; }

		bool IsVolumeChanging { get; set; }
	}

	#region App.cs structs

	// The rtf interface for recieving xml messages
	public interface IXmlMessageReceiver
	{
		void ReceiveXml(System.Xml.Linq.XElement xml);
	}

	public interface IKeyframeCollection
	{
		Guid KfSwapId { get; }

		bool HasKeyframes { get; }

		bool KeyframeLoadingError { get; }

		void ClearAllKeyFrames();

		void InvalidateKfIconState();

		void AddKeyframe(PtzKeyframe keyframe);

		void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert);

		void RemoveKeyframe(PtzKeyframe keyframe);

		ReadOnlyCollection<PtzKeyframe> GetKeyframes();
		
		event EventHandler KeyFrameChangedEvent;
	}

	/// <summary>
	/// Sequential layout matching the native point structure, for use in the low-level mouse hook
	/// record.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int x;
		public int y;
	}

	/// <summary>
	/// Field order and types must match the native low-level mouse hook structure for marshaling.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MSLLHOOKSTRUCT
	{
		public POINT pt;
		public uint mouseData;
		public uint flags;
		public uint time;
		public IntPtr dwExtraInfo;
	}

	/// <summary>
	/// Values are the native window message codes and must not change.
	/// </summary>
	public enum MouseMessages
	{
		WM_LBUTTONUP = 0x0202,
		WM_MOUSEMOVE = 0x0200
	}

	#endregion
}
