/*
 * Declares a public constructor and a static Init method, both with empty bodies.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace Dice.Client
{
    public class MonoCertificatePolicyManager
    {
        public MonoCertificatePolicyManager()
        {
        }

        public static void Init()
        {
        }
    }
}
