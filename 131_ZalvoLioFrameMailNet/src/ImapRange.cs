using System;
using System.Globalization;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Inclusive range of message numbers, stored with from no greater than to. Int32.MaxValue as
	/// the upper bound stands for "*", the last message.
	/// </summary>
	internal class ImapRange : IComparable {
		public static readonly ImapRange All = new ImapRange(1, Int32.MaxValue);
		private uint _from;
		private uint _to;
		public bool IsAll {
			get {
				return _from == 1 && _to == Int32.MaxValue;
			}
		}
		public ImapRange(uint from, uint to) {
			_from = Math.Min(from, to);
			_to = Math.Max(from, to);
		}
		public ImapRange Combine(ImapRange range) {
			// Merges only when the other range starts inside this one or right after it, e.g. 1:3
			// with 4:6 gives 1:6; otherwise it returns null. The result always starts at this
			// range's start and ends at the later of the two ends, so callers pass ranges sorted by start.
			if (!Contains(range._from) && _to != range._from - 1) {
				return null;
			}
			return new ImapRange(_from, Math.Max(_to, range._to));
		}
		public int CompareTo(object obj) {
			ImapRange r = (ImapRange)obj;
			return _from.CompareTo(r._from);
		}
		public bool Contains(uint id) {
			return (id >= _from && id <= _to);
		}
		/// <summary>
		/// Examples: 5..5 gives "5", 5..6 gives "5,6", 5..9 gives "5:9", and 5..MaxValue gives
		/// "5:*".
		/// </summary>
		public override string ToString() {
			if (_from == _to) {
				return _from.ToString(CultureInfo.InvariantCulture);
			} else if (_from == _to - 1) {
				return String.Format(CultureInfo.InvariantCulture, "{0},{1}", _from, _to);
			} else if (_to < Int32.MaxValue) {
				return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", _from, _to);
			} else {
				return String.Format(CultureInfo.InvariantCulture, "{0}:*", _from);
			}
		}
	}
}
