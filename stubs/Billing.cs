// Stand-in for the app store's billing service. There is no store to pay, so every purchase
// answers unpaid and no subscription is held; only the tests may switch Paid on.
using System;

public static class BillingStore
{
    public static bool Paid;

    public static bool HasSubscription(string productId) => Paid;

    public static void Purchase(string productId, Action<bool> done) => done(Paid);
}
