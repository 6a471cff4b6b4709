// Stand-in for the phone's app store billing: it reaches no store and takes no money. Every purchase answers
// unpaid (failed); only a test's own call to AnswerPaidForTests makes the purchases after it answer paid.
// Restoring gives back the products bought paid since the engine started.
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class BillingService
    {
        private static bool _answerPaid;
        private static readonly List<string> Bought = new List<string>();

        /// <summary>For tests only: from now on purchases answer paid (true) or unpaid (false).</summary>
        public static void AnswerPaidForTests(bool paid)
        {
            _answerPaid = paid;
        }

        public static void Purchase(string productId, Action<bool, string> onResult)
        {
            if (_answerPaid) Bought.Add(productId);
            // Answers within the call; a real store answers later.
            onResult(_answerPaid, productId);
        }

        public static void Restore(Action<string> onRestored)
        {
            foreach (var id in Bought.ToArray()) onRestored(id);
        }
    }
}
