// Stand-in for the Leanplum SDK's variables (LeanplumSDK.Var, Var<T>). With no experiments server a
// variable keeps the default it was defined with, and ValueChanged never fires.
using System;

namespace LeanplumSDK
{
    public abstract class Var
    {
        public delegate void VariableChangedHandler();

        public static Var<T> Define<T>(string name, T defaultValue)
        {
            return new Var<T>(name, defaultValue);
        }
    }

    public class Var<T> : Var
    {
        internal Var(string name, T defaultValue)
        {
            Value = defaultValue;
        }

        public event VariableChangedHandler ValueChanged;

        public T Value { get; private set; }
    }
}
