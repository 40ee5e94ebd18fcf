using System.Collections.Generic;
using System.Linq;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Keeps the keyframes an item had before its unsaved edits: Cache takes the copy before the
	/// first edit, DumpCache keeps the edits (save), RestoreCache puts the copy back (discard).
	/// </summary>
	public static class KeyframeController
	{
		/// <summary>
		/// Passed to RestoreCache to put back the keyframes of every angle.
		/// </summary>
		public const int AllAngles = -2;

		private static readonly Dictionary<IKeyframeCollection, List<PtzKeyframe>> ms_cache = new Dictionary<IKeyframeCollection, List<PtzKeyframe>>();

		/// <summary>
		/// Takes the copy unless one is held already.
		/// </summary>
		public static void Cache(IKeyframeCollection collection)
		{
			lock (ms_cache)
			{
				if (!ms_cache.ContainsKey(collection))
					ms_cache[collection] = collection.GetKeyframes().ToList();
			}
		}

		public static void DumpCache(IKeyframeCollection collection)
		{
			lock (ms_cache)
				ms_cache.Remove(collection);
			collection.InvalidateKfIconState();
		}

		/// <summary>
		/// Puts back the copied keyframes of angle (AllAngles: all of them) and drops the copy.
		/// </summary>
		public static void RestoreCache(IKeyframeCollection collection, int angle)
		{
			List<PtzKeyframe> saved;
			lock (ms_cache)
			{
				if (!ms_cache.TryGetValue(collection, out saved))
					return;
				ms_cache.Remove(collection);
			}

			foreach (PtzKeyframe kf in collection.GetKeyframes().Where(k => angle == AllAngles || k.Angle == angle))
				collection.RemoveKeyframe(kf);
			foreach (PtzKeyframe kf in saved.Where(k => angle == AllAngles || k.Angle == angle))
				collection.AddKeyframe(kf);
		}
	}
}
