// Stand-in for Unity Test Tools' IntegrationTest (global namespace): the calls by which a test scene's code
// reports its result. The first Pass or Fail decides the running test's result; a runner reads Result and
// Message and calls Reset before the next test.
using System;

public static class IntegrationTest
{
    public enum TestResult
    {
        None,
        Passed,
        Failed
    }

    private static readonly object _lock = new object();

    public static TestResult Result { get; private set; }

    /// <summary>The failure message, when the test failed with one.</summary>
    public static string Message { get; private set; }

    public static void Reset()
    {
        lock (_lock)
        {
            Result = TestResult.None;
            Message = null;
        }
    }

    public static void Pass()
    {
        Finish(TestResult.Passed, null);
    }

    public static void Fail()
    {
        Fail(null);
    }

    public static void Fail(string message)
    {
        Console.WriteLine("IntegrationTest failed: " + message);
        Finish(TestResult.Failed, message);
    }

    public static void Assert(bool condition)
    {
        Assert(condition, null);
    }

    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            Fail(message ?? "Assertion failed");
        }
    }

    private static void Finish(TestResult result, string message)
    {
        lock (_lock)
        {
            if (Result == TestResult.None)
            {
                Result = result;
                Message = message;
            }
        }
    }
}
