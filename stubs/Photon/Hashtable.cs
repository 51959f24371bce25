// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table): a plain dictionary where a missing key reads null.
using System.Collections.Generic;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		/// <summary>A missing key reads null, as Photon's table does; setting adds or replaces.</summary>
		public new object this[object key] {
			get {
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}
}
