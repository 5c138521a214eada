// Stand-in for the maker's quest framework (ElleLia.Core.Quests): quest nodes and a small manager holding the player's nodes.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.Core.Quests.Logic
{
    /// <summary>
    /// Names the group a quest node is listed under in the quest editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeGroupAttribute : Attribute
    {
        public string Group { get; }

        public NodeGroupAttribute(string p_group)
        {
            Group = p_group;
        }
    }

    /// <summary>
    /// One quest step for the player: initialized once, listens while enabled, publishes updates
    /// and its processing (done); a node with a SaveRegisterGuid saves its own data.
    /// </summary>
    public abstract class QuestNode : ScriptableObject
    {
        private IObjectContainer _player;

        public event Action<QuestNode> OnUpdate;
        public event Action<QuestNode> OnProcess;

        public bool IsEnabled { get; private set; }
        public bool IsProcessed { get; internal set; }
        internal string SaveGuid => SaveRegisterGuid();

        public void Initialize(IObjectContainer p_player)
        {
            _player = p_player;
            OnInitialize(p_player);
        }

        public void Enable()
        {
            if (!IsEnabled)
            {
                IsEnabled = true;
                OnEnabled(_player);
            }
        }

        public void Disable()
        {
            if (IsEnabled)
            {
                IsEnabled = false;
                OnDisabled(_player);
            }
        }

        public abstract string GetObjectiveText();

        protected virtual void OnInitialize(IObjectContainer p_playerContainer) { }
        protected virtual void OnEnabled(IObjectContainer p_playerContainer) { }
        protected virtual void OnDisabled(IObjectContainer p_playerContainer) { }
        protected virtual void ResetData() { }

        protected void PublishOnUpdate()
        {
            OnUpdate?.Invoke(this);
        }

        protected void PublishOnProcess()
        {
            IsProcessed = true;
            OnProcess?.Invoke(this);
        }

        // Null: the node keeps no data of its own.
        protected virtual string SaveRegisterGuid() => null;
        protected virtual void OnSave(ISaveRegisterController p_register) { }
        protected virtual void OnLoad(ILoadRegisterController p_register) { }

        internal void Save(ISaveRegisterController p_register) => OnSave(p_register);
        internal void Load(ILoadRegisterController p_register) => OnLoad(p_register);
    }

    /// <summary>
    /// Holds the player's quest nodes: adding one initializes and enables it, a processed node is
    /// disabled. Saves which nodes are done and each node's data keyed by its Guid and its place.
    /// </summary>
    public class QuestsManager : LogicManager<IObjectContainer>, IDisposeElement
    {
        private readonly List<QuestNode> _nodes = new();

        public IReadOnlyList<QuestNode> Nodes => _nodes;

        public QuestsManager(IObjectContainer p_player) : base(p_player)
        {
        }

        public void AddNode(QuestNode p_node)
        {
            _nodes.Add(p_node);
            p_node.OnProcess += NodeProcessedHandler;
            p_node.Initialize(Container);
            p_node.Enable();
        }

        public void DisposeElement()
        {
            foreach (QuestNode node in _nodes)
            {
                node.Disable();
            }
        }

        private void NodeProcessedHandler(QuestNode p_node)
        {
            p_node.Disable();
        }

        public void Save(ISaveRegisterController p_register)
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                p_register.SetValue((uint)i, _nodes[i].IsProcessed);
                if (_nodes[i].SaveGuid != null)
                {
                    _nodes[i].Save(p_register.CreateChildRegister($"{_nodes[i].SaveGuid}#{i}"));
                }
            }
        }

        public void Load(ILoadRegisterController p_register)
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                QuestNode node = _nodes[i];
                ILoadRegisterController register = node.SaveGuid == null ? null : p_register.GetChildRegister($"{node.SaveGuid}#{i}");
                if (register != null)
                {
                    node.Load(register);
                }
                node.IsProcessed = p_register.GetValue<bool>((uint)i, true);
                if (node.IsProcessed)
                {
                    node.Disable();
                }
                else
                {
                    node.Enable();
                }
            }
        }
    }
}
