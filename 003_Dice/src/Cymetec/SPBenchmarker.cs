/*
 * Holds one eagerly created instance, reached through Instance. The private constructor prevents
 * any other instance from being made.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cymetec
{
	public class SPBenchmarker
	{
		#region Singleton
		static SPBenchmarker instance = new SPBenchmarker();
		SPBenchmarker() {}

		public static SPBenchmarker Instance {
			get {
				return instance;
			}
		}
		#endregion

		private DateTime startTime;
		private DateTime previousMilestoneTime;
		private string previousMilestoneName;

		public void MarkMilestone(string name)
		{
		}
	}
}
