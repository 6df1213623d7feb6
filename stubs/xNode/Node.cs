// Stand-in for the xNode library (XNode): a NodeGraph holds its nodes; a node's [Input] and [Output]
// fields are its ports, and ports connect in pairs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract partial class Node : ScriptableObject
    {
        [AttributeUsage(AttributeTargets.Field)]
        public partial class InputAttribute : Attribute { }
        [AttributeUsage(AttributeTargets.Field)]
        public partial class OutputAttribute : Attribute { }

        public NodeGraph graph;
        Dictionary<string, NodePort> ports;

        /// <summary>The ports, one per [Input] or [Output] field, made on first use.</summary>
        Dictionary<string, NodePort> Ports
        {
            get
            {
                if (ports != null) return ports;
                ports = new Dictionary<string, NodePort>();
                // Ports are built from the fields and never serialized, so connections exist only
                // in memory; xNode saves them with the node.
                foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(InputAttribute), true)) ports[f.Name] = new NodePort(this, NodePort.IO.Input);
                    else if (f.IsDefined(typeof(OutputAttribute), true)) ports[f.Name] = new NodePort(this, NodePort.IO.Output);
                }
                return ports;
            }
        }

        public NodePort GetPort(string fieldName) => Ports.TryGetValue(fieldName, out var p) ? p : null;
        public NodePort GetInputPort(string fieldName) { var p = GetPort(fieldName); return p != null && p.IsInput ? p : null; }
        public NodePort GetOutputPort(string fieldName) { var p = GetPort(fieldName); return p != null && p.IsOutput ? p : null; }
    }

    public partial class NodePort
    {
        public enum IO { Input, Output }
        readonly List<NodePort> connections = new List<NodePort>();

        internal NodePort(Node node, IO direction) { this.node = node; this.direction = direction; }
        public Node node { get; }
        public IO direction { get; }
        public bool IsInput => direction == IO.Input;
        public bool IsOutput => direction == IO.Output;
        public bool IsConnected => connections.Count > 0;
        public List<NodePort> GetConnections() => connections.ToList();

        /// <summary>Connects this port and another, both ways; an input never connects to an input.</summary>
        public void Connect(NodePort port)
        {
            if (port == null || port == this || port.direction == direction || connections.Contains(port)) return;
            connections.Add(port);
            port.connections.Add(this);
        }
    }

    public abstract partial class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node => (T)AddNode(typeof(T));
        public Node AddNode(Type type)
        {
            var node = (Node)CreateInstance(type);
            node.graph = this;
            nodes.Add(node);
            return node;
        }
    }
}
