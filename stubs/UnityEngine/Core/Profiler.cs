// Stand-in for the game engine: the profiler's settings (UnityEngine.Profiler) and the editor's
// SelectionBaseAttribute. No profiler and no editor run here, so the setting is only kept and the attribute
// only marks.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SelectionBaseAttribute : Attribute
    {
    }
}
