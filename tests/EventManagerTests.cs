/*
 * The test walks one key through EventManager's register, send and unregister rules, as the
 * singleton shared by everything sees them. It checks the following: listeners run in the order
 * they were added; a second Register of the same listener is refused; a listener can remove
 * itself, another listener or its whole key during Send without any removed listener running; and
 * Send reports false once a key has no listeners left, whether through UnRegister or OnRecycled.
 */
using System.Collections.Generic;
using Xunit;

// The event bus.
public class EventManagerTests
{
    [Fact]
    public void ListenersRunInOrderAndCanLeaveDuringSend()
    {
        List<string> calls = new List<string>();
        EventManager.OnEvent first = null;
        first = param =>
        {
            calls.Add("first");
            // first removes itself from "key" while Send is calling it, so it runs on the first
            // Send only.
            EventManager.Instance.UnRegister("key", first);
        };
        EventManager.OnEvent second = param => calls.Add("second " + param[0]);
        Assert.True(EventManager.Instance.Register("key", first));
        Assert.True(EventManager.Instance.Register("key", second));
        // Registering the same delegate again under the same key returns false and adds nothing.
        Assert.False(EventManager.Instance.Register("key", second));

        Assert.True(EventManager.Instance.Send("key", 1));
        Assert.True(EventManager.Instance.Send("key", 2));
        // The trace runs as follows: the first Send runs first and then second with 1; the second
        // Send finds only second and logs it with 2.
        Assert.Equal(new[] { "first", "second 1", "second 2" }, calls);

        // A listener that removes itself and the next one, or the whole key: no removed one runs,
        // the later ones still do.
        EventManager.OnEvent leaving = null;
        leaving = param =>
        {
            EventManager.Instance.UnRegister("two", leaving);
            EventManager.Instance.UnRegister("two", second);
        };
        EventManager.OnEvent clearing = param => EventManager.Instance.UnRegister("all");
        EventManager.Instance.Register("two", leaving);
        EventManager.Instance.Register("two", second);
        EventManager.Instance.Register("two", first);
        EventManager.Instance.Register("all", clearing);
        EventManager.Instance.Register("all", second);
        calls.Clear();
        EventManager.Instance.Send("two", 3);
        EventManager.Instance.Send("all", 4);
        // On "two", leaving runs first and removes itself and second, so second never runs, and
        // first still logs. On "all", clearing drops the whole key, so second does not run there
        // either.
        Assert.Equal(new[] { "first" }, calls);

        EventManager.Instance.UnRegister("key");
        // With the key removed, Send finds no listener and returns false.
        Assert.False(EventManager.Instance.Send("key"));
        EventManager.Instance.Register("other", second);
        EventManager.Instance.OnRecycled();
        Assert.False(EventManager.Instance.Send("other"));
    }
}
