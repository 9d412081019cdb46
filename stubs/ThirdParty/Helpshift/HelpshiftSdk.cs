// Stand-in for the Helpshift support SDK's HelpshiftSdk (Helpshift). There is no support desk here: showing
// the FAQs does nothing.
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static readonly HelpshiftSdk Instance = new HelpshiftSdk();

        private HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            return Instance;
        }

        public void showFAQs()
        {
        }

        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap)
        {
        }
    }
}
