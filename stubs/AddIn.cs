// Stand-in for the client framework's add-in contracts (BRITEZA.RENRILIN.AddIn, .IoC, .MVC.EventBroker).
using System;

namespace BRITEZA.RENRILIN.AddIn
{
    /// <summary>A view that the host opens as a document by its name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInPartAttribute : Attribute
    {
        public AddInPartAttribute(string name, string category, string author, string version, string description, string key)
        {
            Name = name; Category = category; Author = author; Version = version; Description = description; Key = key;
        }
        public string Name { get; private set; }
        public string Category { get; private set; }
        public string Author { get; private set; }
        public string Version { get; private set; }
        public string Description { get; private set; }
        public string Key { get; private set; }
    }

    /// <summary>An item that the host puts on its tool strip or menu.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInToolStripItemAttribute : Attribute
    {
        public AddInToolStripItemAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>A property that the host sets from the document string.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AddInParameterAttribute : Attribute { }

    /// <summary>An event whose raising reaches the LinkageEventSubscription methods of the other open views.</summary>
    [AttributeUsage(AttributeTargets.Event)]
    public class LinkageEventPublicationAttribute : Attribute
    {
        public LinkageEventPublicationAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LinkageEventSubscriptionAttribute : Attribute
    {
        public LinkageEventSubscriptionAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data) { Data = data; }
        public T Data { get; private set; }
    }

    public interface IAddInContainer
    {
        void LoadDocument(string document);
        void SaveDocument();
        void CloseDocument();
    }

    public class ProgressData
    {
        public ProgressData(int current, int count, string message) { Current = current; Count = count; Message = message; }
        public int Current { get; private set; }
        public int Count { get; private set; }
        public string Message { get; private set; }
    }
}

namespace BRITEZA.RENRILIN.IoC
{
    /// <summary>A property that the host sets to the service of its type.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute { }
}

namespace BRITEZA.RENRILIN.MVC.EventBroker
{
    /// <summary>A method that the host subscribes to a topic of its event broker.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) { Topic = topic; }
        public string Topic { get; private set; }
    }
}
