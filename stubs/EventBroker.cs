// Stand-in for the client's event broker (BRITEZA.RENRILIN.MVC.EventBroker): topics and their subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BRITEZA.RENRILIN.MVC.EventBroker
{
    public class EventHub
    {
        readonly Dictionary<string, List<KeyValuePair<object, MethodInfo>>> topics = new Dictionary<string, List<KeyValuePair<object, MethodInfo>>>();

        /// <summary>Subscribes every [EventSubscription] method of subscriber to its topic.</summary>
        public void Register(object subscriber)
        {
            foreach (MethodInfo m in subscriber.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                foreach (EventSubscriptionAttribute a in m.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                {
                    if (!topics.ContainsKey(a.Topic))
                        topics[a.Topic] = new List<KeyValuePair<object, MethodInfo>>();
                    topics[a.Topic].Add(new KeyValuePair<object, MethodInfo>(subscriber, m));
                }
            }
        }

        public void Unregister(object subscriber)
        {
            foreach (List<KeyValuePair<object, MethodInfo>> list in topics.Values)
                list.RemoveAll(s => s.Key == subscriber);
        }

        /// <summary>Calls each subscriber of topic whose handler takes e.</summary>
        public void Publish(string topic, object sender, EventArgs e)
        {
            List<KeyValuePair<object, MethodInfo>> list;
            if (!topics.TryGetValue(topic, out list))
                return;
            foreach (KeyValuePair<object, MethodInfo> s in list.ToArray())
            {
                if (s.Value.GetParameters()[1].ParameterType.IsInstanceOfType(e))
                    s.Value.Invoke(s.Key, new object[] { sender, e });
            }
        }
    }
}
