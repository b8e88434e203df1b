/*
 * Frame-by-frame checks through Host: the factory's bullet pool reuses an instance only after its
 * no-use delay has run out, and billing delivers each purchase result to the handler subscribed on
 * its singleton. Both tests undo their changes to shared state in finally blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class UiRulesTests
{
    [Fact]
    public void FactoryReusesAPooledBulletOnlyAfterItsDelay()
    {
        Object previous = Resources.Load("Bullets/base");
        var prefab = new GameObject("bullet");
        prefab.SetActive(false);
        Host.RegisterAsset("Bullets/base", prefab);
        try
        {
            Transform first = LevelObjects.Factory.Instance.InstanceBullet(1, Vector3.zero);
            var awakes = new List<bool>();
            first.GetComponent<Utils.ObjectInPool>().onAwake += awakes.Add;
            // The first bullet is released with a 0.5 s delay, so a request made at once must get
            // a new instance.
            first.GetComponent<Utils.ObjectInPool>().SetNoUse(0.5f);
            Transform second = LevelObjects.Factory.Instance.InstanceBullet(1, Vector3.one);
            Assert.NotSame(first, second);
            // Ten 0.1 s frames make 1 s, past the delay, after which the first bullet is inactive
            // and handed out again.
            for (int i = 0; i < 10; i++)
            {
                Host.RunFrame(0.1f);
            }
            Assert.False(first.gameObject.activeSelf);
            Transform third = LevelObjects.Factory.Instance.InstanceBullet(1, Vector3.one);
            Assert.Same(first, third);
            Assert.True(third.gameObject.activeSelf);
            // onAwake saw false when the bullet was parked and true when it was reused.
            Assert.Equal(new[] { false, true }, awakes);
            Assert.Equal(Vector3.one, third.position);
        }
        finally
        {
            // Putting the previous asset back keeps the bare prefab from reaching other tests.
            Host.RegisterAsset("Bullets/base", previous);
        }
    }

    [Fact]
    public void APurchaseResultReachesTheScreenThatSubscribed()
    {
        var results = new List<Utils.InAppTransaction>();
        System.Action<Utils.InAppTransaction> screen = results.Add;
        Utils.InAppBilling.Instance.OnTransactionComplite += screen;
        try
        {
            Utils.InAppBilling.Instance.Init();
            BillingTestHooks.PayNext("gold.packsmall", "order-ui-1", "sig");
            Utils.InAppBilling.Instance.TryBuy("gold.packsmall");
            // Only one payment is queued, so this second TryBuy fails.
            Utils.InAppBilling.Instance.TryBuy("gold.packsmall");
        }
        finally
        {
            Utils.InAppBilling.Instance.OnTransactionComplite -= screen;
        }
        // Results are counted after unsubscribing, so both had to be delivered during the TryBuy
        // calls.
        Assert.Equal(2, results.Count);
        Assert.True(results[0].success);
        Assert.Equal("order-ui-1", results[0].orderId);
        Assert.False(results[1].success);
    }
}
