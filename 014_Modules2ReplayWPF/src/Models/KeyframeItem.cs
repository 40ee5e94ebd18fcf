using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// What clips and playlist items share: property change notice, the output state bits and the
	/// keyframe list.
	/// </summary>
	public abstract class KeyframeItem : INotifyPropertyChanged, IKeyframeCollection
	{
		protected readonly List<PtzKeyframe> m_keyframes = new List<PtzKeyframe>();
		private int m_state;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler KeyFrameChangedEvent;
		public event EventHandler<UIChangedParamEventArgs> UIChangedParamEvent;

		protected void NotifyPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		protected void RaiseUIChangedParam(string name, bool scrubbing)
		{
			UIChangedParamEvent?.Invoke(this, new UIChangedParamEventArgs(name, scrubbing));
		}

		/// <summary>
		/// Bit n is set while the item is on output n; higher bits flag missing media.
		/// </summary>
		public int State
		{
			get => m_state;
			set { if (m_state != value) { m_state = value; NotifyPropertyChanged(nameof(State)); } }
		}

		public bool IsOnOutput(int output)
		{
			return (State & (1 << output)) != 0;
		}

		public Guid KfSwapId { get; private set; } = Guid.NewGuid();
		public bool HasKeyframes => m_keyframes.Count > 0;
		public bool KeyframeLoadingError { get; set; }

		public void ClearAllKeyFrames()
		{
			m_keyframes.Clear();
			OnKeyframesChanged();
		}

		public void InvalidateKfIconState()
		{
			NotifyPropertyChanged(nameof(HasKeyframes));
		}

		public void AddKeyframe(PtzKeyframe keyframe)
		{
			m_keyframes.Add(keyframe);
			OnKeyframesChanged();
		}

		/// <summary>
		/// A keyframe at the same time (and angle) is replaced, otherwise the keyframe is added.
		/// </summary>
		public void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert)
		{
			int idx = m_keyframes.FindIndex(x => x.Timecode == keyframe.Timecode && x.Angle == keyframe.Angle);
			if (idx >= 0)
				m_keyframes[idx] = keyframe;
			else
				m_keyframes.Add(keyframe);
			OnKeyframesChanged();
		}

		public void RemoveKeyframe(PtzKeyframe keyframe)
		{
			if (m_keyframes.Remove(keyframe))
				OnKeyframesChanged();
		}

		public ReadOnlyCollection<PtzKeyframe> GetKeyframes()
		{
			return new ReadOnlyCollection<PtzKeyframe>(m_keyframes.OrderBy(x => x.Timecode).ToList());
		}

		protected void OnKeyframesChanged()
		{
			KfSwapId = Guid.NewGuid();
			InvalidateKfIconState();
			KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
		}
	}
}
