/*
 * Applies to classes only. The optional string goes into featureGate, which stays null when the
 * parameterless constructor is used.
 */
using System;

namespace Dice.Client
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisteredSingleton : System.Attribute
    {
        public RegisteredSingleton()
        {
        }

        public RegisteredSingleton(string feature)
        {
            featureGate = feature;
        }

        public string featureGate;
    }
}
