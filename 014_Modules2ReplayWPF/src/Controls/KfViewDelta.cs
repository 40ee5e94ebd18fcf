using System.Collections.Generic;
using System.Windows;

namespace Modules2.Replay.WPF.Controls
{
	/// <summary>
	/// A block of BGRA pixels to write into the keyframe bitmap.
	/// </summary>
	public sealed class KfViewDelta
	{
		public KfViewDelta(Int32Rect srcRect, byte[] data, int stride)
		{
			SrcRect = srcRect;
			Data = data;
			Stride = stride;
		}

		public Int32Rect SrcRect { get; }
		public byte[] Data { get; }
		public int Stride { get; }
	}

	/// <summary>
	/// A thread-safe queue emptied all at once: Flush hands back everything queued, in order.
	/// </summary>
	public sealed class FlushQueue<T>
	{
		private readonly object m_lock = new object();
		private List<T> m_items = new List<T>();

		public void Enqueue(T item)
		{
			lock (m_lock)
				m_items.Add(item);
		}

		public List<T> Flush()
		{
			lock (m_lock)
			{
				List<T> items = m_items;
				m_items = new List<T>();
				return items;
			}
		}
	}

	/// <summary>
	/// Start and end of the clip or item whose keyframes a renderer shows.
	/// </summary>
	public sealed class KeyTarget
	{
		public KeyTarget(double inTime, double outTime)
		{
			InTime = inTime;
			OutTime = outTime;
		}

		public double InTime { get; }
		public double OutTime { get; }
	}
}
