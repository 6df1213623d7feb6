// Stand-in for SRDebugger's debug panel (SRDebug): it holds the option containers the game adds
// (and the game's SROptions.Current) and lets the host read, set or invoke an option by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public interface IDebugService
{
    void AddOptionContainer(object container);
    void RemoveOptionContainer(object container);
}

public static class SRDebug
{
    class Service : IDebugService
    {
        internal readonly List<object> containers = new List<object>();
        public void AddOptionContainer(object c) { if (c != null && !containers.Contains(c)) containers.Add(c); }
        public void RemoveOptionContainer(object c) => containers.Remove(c);
    }

    static Service service;
    /// <summary>The debug service, set up on first use if Init has not run yet.</summary>
    public static IDebugService Instance { get { Init(); return service; } }

    public static void Init()
    {
        if (service != null) return;
        service = new Service();
        var options = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SROptions")).FirstOrDefault(t => t != null);
        var current = options?.GetProperty("Current", BindingFlags.Static | BindingFlags.Public)?.GetValue(null);
        if (current != null) service.AddOptionContainer(current);
    }

    /// <summary>Invokes the option, or sets it to the value; returns what the panel would show.</summary>
    public static string Option(string name, string value)
    {
        if (service == null) return "the debug panel is not initialised";
        foreach (var c in service.containers.ToList())
        {
            var p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p != null)
            {
                if (value != null)
                {
                    if (p.GetSetMethod() == null) return $"{name} is read-only";
                    var t = p.PropertyType;
                    object v = t.IsEnum ? Enum.Parse(t, value, true) : Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
                    p.SetValue(c, v);
                }
                return $"{name} = {p.GetValue(c)}";
            }
            var m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (m != null) { m.Invoke(c, null); return $"{name} invoked"; }
        }
        return $"no option named {name}";
    }
}
