// Stand-in for Umeng game analytics (namespace Umeng: GA): a plain stand-in, analytics are not sent anywhere; each call
// is recorded in UmengStandIn.Events.
using System.Collections.Generic;

// Stand-in only: the events given, in order, e.g. ("Bonus Source7", [50]) or ("Use Continue", [1, 500]).
public static class UmengStandIn {
	public static readonly List<(string Name, double[] Numbers)> Events = new List<(string Name, double[] Numbers)>();
}

namespace Umeng {
	public static class GA {
		public enum BonusSource { Source2 = 2, Source3 = 3, Source4 = 4, Source5 = 5, Source6 = 6, Source7 = 7 }

		public static void Bonus(double coin, BonusSource source) { UmengStandIn.Events.Add(("Bonus " + source, new[] { coin })); }
		public static void Use(string item, int amount, double price) { UmengStandIn.Events.Add(("Use " + item, new double[] { amount, price })); }
	}
}
