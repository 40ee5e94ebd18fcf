using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Components.UI.DDR;

namespace Modules2.Replay.WPF.Controls
{
	/// <summary>
	/// The monitor of one output. Its HUD carries the keyframe strip of the item on air, and it
	/// sets, selects and removes that item's pan-and-zoom keyframes.
	/// </summary>
	public class OutputVideoPreview : PreviewWindow
	{
		/// <summary>
		/// Seconds within which a keyframe counts as the one at the current time.
		/// </summary>
		private const double KeyframeTolerance = 0.02;

		private readonly KeyframeRenderer m_renderer = new KeyframeRenderer(400, 20);
		private readonly List<KeyframeModel> m_models = new List<KeyframeModel>();
		private KeyframeModel m_selected;

		public OutputVideoPreview()
		{
			HudGrid.Children.Add(m_renderer);
			HudGrid.SizeChanged += (s, e) => { m_renderer.Resize((int)Math.Max(1, e.NewSize.Width), (int)m_renderer.Height); RequestKeyframeRendererUpdate(); };
		}

		private PlaybackController Playa => (Application.Current as App)?.Controller?.Playa(Index);

		private ItemPlayer CurrentItem => Playa?.Project?.GetCurrentItem();

		private IKeyframeCollection CurrentCollection => CurrentItem?.WrappedObj as IKeyframeCollection;

		private double CurrentTime => PtzController.GetTC(Index);

		public bool IsKeyframeSelected()
		{
			IKeyframeCollection collection = CurrentCollection;
			int angle = CurrentItem?.GetCameraAngle() ?? 0;
			return collection != null && collection.GetKeyframes().Any(k => k.Angle == angle && Math.Abs(k.Timecode - CurrentTime) <= KeyframeTolerance);
		}

		/// <summary>
		/// Keyframes the pan and zoom of the output at the current time.
		/// </summary>
		public void SetKeyframe()
		{
			PtzValue value = PtzController.GetCurrentValue(Index);
			AddKeyframe(value.Pan, value.Tilt, value.Zoom, CurrentTime, PtzController.GetRTC(Index));
		}

		/// <summary>
		/// Keyframes a value taken while the pan and zoom moved.
		/// </summary>
		public void SetKeyframe(PtzValue value)
		{
			AddKeyframe(value.Pan, value.Tilt, value.Zoom, value.Timecode, value.RealTimecode);
		}

		private void AddKeyframe(double pan, double tilt, double zoom, double time, string realTimecode)
		{
			IKeyframeCollection collection = CurrentCollection;
			if (collection == null)
				return;
			KeyframeController.Cache(collection);
			collection.AddOrUpdateKeyframe(new PtzKeyframe { Pan = pan, Tilt = tilt, Zoom = zoom, Timecode = time, RealTimecode = realTimecode, Angle = CurrentItem.GetCameraAngle() }, true);
			RequestKeyframeRendererUpdate();
			(Application.Current.MainWindow as MainWindow)?.SetSaveKeyframeBtnState(true);
		}

		/// <summary>
		/// Removes the keyframe at the current time.
		/// </summary>
		public void RemoveKeyframe()
		{
			IKeyframeCollection collection = CurrentCollection;
			if (collection == null)
				return;
			int angle = CurrentItem.GetCameraAngle();
			PtzKeyframe kf = collection.GetKeyframes().FirstOrDefault(k => k.Angle == angle && Math.Abs(k.Timecode - CurrentTime) <= KeyframeTolerance);
			if (kf == null)
				return;
			KeyframeController.Cache(collection);
			collection.RemoveKeyframe(kf);
			RequestKeyframeRendererUpdate();
			(Application.Current.MainWindow as MainWindow)?.SetSaveKeyframeBtnState(true);
		}

		public void SelectPreviousKeyframe()
		{
			SelectKeyframe(m_models.Where(m => m.Visible && m.Keyframe.Timecode < CurrentTime - KeyframeTolerance).LastOrDefault());
		}

		public void SelectNextKeyframe()
		{
			SelectKeyframe(m_models.Where(m => m.Visible && m.Keyframe.Timecode > CurrentTime + KeyframeTolerance).FirstOrDefault());
		}

		/// <summary>
		/// Marks model and moves the output to its time and pan and zoom.
		/// </summary>
		private void SelectKeyframe(KeyframeModel model)
		{
			if (model == null)
				return;
			m_selected?.Unselect();
			m_selected = model;
			model.Select();
			(Application.Current.MainWindow as MainWindow)?.SetKeyframeToggle(true);
			PtzController.SetTC(model.Keyframe.Timecode, Index);
			Playa?.SeekItem(CurrentItem, model.Keyframe.Timecode);
			PtzController.PanTiltZoom(model.Keyframe.Pan, model.Keyframe.Tilt, model.Keyframe.Zoom, true);
		}

		/// <summary>
		/// Draws the keyframe strip again for the item on air.
		/// </summary>
		public void RequestKeyframeRendererUpdate()
		{
			m_models.Clear();
			m_selected = null;
			m_renderer.ClearAll();

			ItemPlayer item = CurrentItem;
			IKeyframeCollection collection = CurrentCollection;
			if (item == null || collection == null)
				return;

			double total = item is PlayListItemPlayer ? Playa.Project.GetDuration() : item.GetDuration();
			if (total <= 0)
				return;
			KeyTarget target = new KeyTarget(item.GetInPoint(), item.GetOutPoint());
			int angle = item.GetCameraAngle();
			foreach (PtzKeyframe keyframe in collection.GetKeyframes())
			{
				if (item is ClipPlayer && keyframe.Angle != angle)
					continue;
				PtzKeyframe kf = keyframe;
				m_models.Add(new KeyframeModel(this, collection, ref kf, m_renderer, total, target));
			}
		}

		/// <summary>
		/// Asks the HUD to redraw.
		/// </summary>
		public void Refresh()
		{
			InvalidateVisual();
		}
	}
}
