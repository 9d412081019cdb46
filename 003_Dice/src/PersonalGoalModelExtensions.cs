/*
 * Derives personal-goal reward thresholds from a base quantity and an increase quantity. Threshold
 * n equals base·n plus increase·(0+1+…+(n−1)), and the other methods count the thresholds passed
 * or find the distance to the next one.
 */
using TorneVik.Common;

public static class PersonalGoalModelExtensions
{
	/// <summary>
	/// Counts consecutive thresholds from n=1 that the currency meets, skipping n=0. With base 10
	/// and increase 5 the thresholds are 10, 25 and 45, so a currency of 30 passes 2; the count is
	/// not capped at ThresholdCount.
	/// </summary>
	public static int GetBenchMarksPassed(this PersonalGoalModel goal, int currency)
	{
		int n = 0;
		int passed = 0;
		while (true)
		{
			int threshold = goal.GetThreshold(n);
			if (threshold > 0)
			{
				if (currency >= threshold)
				{
					passed++;
				}
				else
				{
					break;
				}
			}
			else if (n > 1)
			{
				break;
			}
			n++;
		}
		return passed;
	}

	public static int[] GetBenchmarks(this PersonalGoalModel goal)
	{
		// Index 0 is 0 and index i holds threshold i; for example, a ThresholdCount of 3 gives
		// [0,10,25,45].
		int[] benchmarks = new int[goal.ThresholdCount + 1];
		benchmarks[0] = 0;
		for (int i = 1; i < benchmarks.Length; i++)
		{
			benchmarks[i] = goal.GetThreshold(i);
		}
		return benchmarks;
	}

	public static int GetThresholdCurrency(this PersonalGoalModel goal)
	{
		return goal.GetThreshold(goal.ThresholdCount);
	}

	public static int GetUntilNextReward(this PersonalGoalModel goal, int currency)
	{
		// Finds the first threshold above the currency; with the numbers above, 30 gives 45−30=15.
		int n = 0;
		int threshold;
		do
		{
			n++;
			threshold = goal.GetThreshold(n);
		}
		while (currency >= threshold);
		return threshold - currency;
	}

	public static int GetThreshold(this PersonalGoalModel goal, int n)
	{
		return goal.ThresholdBaseQuantity * n + goal.ThresholdIncreaseQuantity * Summation(n - 1);
	}

	private static int Summation(int n)
	{
		int sum = 0;
		// Adds n down to 0, so any n below 0 gives 0 and threshold 0 is 0.
		for (int i = n; i >= 0; i--)
		{
			sum += i;
		}
		return sum;
	}
}
