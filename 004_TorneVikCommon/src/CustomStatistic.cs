/*
 * Holds one named integer statistic and the way it should be folded into a Stats collection,
 * serialized with fixed protobuf field numbers.
 */
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	public class CustomStatistic
	{
		[ProtoMember(1)] public string Name { get; set; }
		[ProtoMember(2)] public int Value { get; set; }
		[ProtoMember(3)] public AggregationMethod AggregationMethod { get; set; }
		[ProtoMember(4)] public Condition Condition { get; set; }

		/// <summary>
		/// AggregationMethod does not change between the four checks, so at most one branch runs;
		/// any other value leaves stats untouched, and Condition is not consulted here.
		/// </summary>
		public void Update(Stats stats)
		{
			if (AggregationMethod == AggregationMethod.Add)
			{
				stats.Increment(Name, Value);
			}

			if (AggregationMethod == AggregationMethod.Min)
			{
				stats.SetMin(Name, Value);
			}

			if (AggregationMethod == AggregationMethod.Max)
			{
				stats.SetMax(Name, Value);
			}

			if (AggregationMethod == AggregationMethod.Set)
			{
				stats.Set(Name, Value);
			}
		}
	}
}
