// Stand-in for the maker's save framework (ElleLia.Core.Save): keyed registers and runtime registers kept in a JSON file.
using ElleLia.Core.Architecture.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace ElleLia.Core.Save.Logic
{
    /// <summary>
    /// Writing side of a register: keyed values, child registers and runtime registers.
    /// </summary>
    public interface ISaveRegisterController
    {
        void SetValue<T>(uint p_key, T p_value, bool p_overwrite = false);
        ISaveRegisterController CreateChildRegister(string p_id);
        Guid CreateRuntimeRegister(string p_typeId);
        void SubscribeRuntimeRegisterSaveCallback(Guid p_guid, Action<ISaveRegisterController> p_callback);
    }

    /// <summary>
    /// Reading side of a register.
    /// </summary>
    public interface ILoadRegisterController
    {
        T GetValue<T>(uint p_key, bool p_optional = false);
        ILoadRegisterController GetChildRegister(string p_id);
        void SubscribeRuntimeRegisterLoadCallback(Guid p_guid, Action<ILoadRegisterController> p_callback);
    }

    /// <summary>
    /// A register of values by key with named child registers; the root also holds the runtime
    /// registers by Guid and the callbacks queued for them, and reads and writes the file.
    /// </summary>
    public class SaveRegister : ISaveRegisterController, ILoadRegisterController
    {
        /// <summary>
        /// Writes a UintID as its number.
        /// </summary>
        private class UintIDConverter : JsonConverter<UintID>
        {
            public override UintID Read(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) => new UintID(p_reader.GetUInt32());
            public override void Write(Utf8JsonWriter p_writer, UintID p_value, JsonSerializerOptions p_options) => p_writer.WriteNumberValue(p_value.Value);
        }

        private static readonly JsonSerializerOptions _options = new()
        {
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new UintIDConverter() }
        };

        private SaveRegister _root;
        private readonly List<(Guid, Action<SaveRegister>)> _callbacks = new();

        public string TypeId { get; set; }
        public Dictionary<uint, JsonElement> Values { get; set; } = new();
        public Dictionary<string, SaveRegister> Children { get; set; } = new();
        public Dictionary<Guid, SaveRegister> Runtime { get; set; }

        private SaveRegister Root => _root ?? this;

        public void SetValue<T>(uint p_key, T p_value, bool p_overwrite = false)
        {
            if (!p_overwrite && Values.ContainsKey(p_key))
            {
                Debug.LogWarning($"Save key {p_key} is already set; the new value is ignored.");
                return;
            }
            Values[p_key] = JsonSerializer.SerializeToElement(p_value, _options);
        }

        /// <summary>
        /// A missing key gives the type's default; unless optional, that is reported.
        /// </summary>
        public T GetValue<T>(uint p_key, bool p_optional = false)
        {
            if (Values.TryGetValue(p_key, out JsonElement value))
            {
                return value.Deserialize<T>(_options);
            }
            if (!p_optional)
            {
                Debug.LogWarning($"Save key {p_key} is missing.");
            }
            return default;
        }

        public ISaveRegisterController CreateChildRegister(string p_id)
        {
            return Children[p_id] = new SaveRegister { _root = Root };
        }

        public ILoadRegisterController GetChildRegister(string p_id)
        {
            return Children.TryGetValue(p_id, out SaveRegister child) ? child : null;
        }

        public Guid CreateRuntimeRegister(string p_typeId)
        {
            var guid = Guid.NewGuid();
            Root.Runtime ??= new Dictionary<Guid, SaveRegister>();
            Root.Runtime[guid] = new SaveRegister { TypeId = p_typeId, _root = Root };
            return guid;
        }

        public void SubscribeRuntimeRegisterSaveCallback(Guid p_guid, Action<ISaveRegisterController> p_callback)
        {
            Root._callbacks.Add((p_guid, p_callback));
        }

        public void SubscribeRuntimeRegisterLoadCallback(Guid p_guid, Action<ILoadRegisterController> p_callback)
        {
            Root._callbacks.Add((p_guid, p_callback));
        }

        /// <summary>
        /// Runs the callbacks queued so far with their runtime registers; false when none were
        /// queued. Callbacks may queue more for the next batch.
        /// </summary>
        public bool RunRuntimeCallbackBatch()
        {
            var batch = Root._callbacks.ToArray();
            Root._callbacks.Clear();
            foreach ((Guid guid, Action<SaveRegister> callback) in batch)
            {
                if (Root.Runtime != null && Root.Runtime.TryGetValue(guid, out SaveRegister register))
                {
                    callback(register);
                }
                else
                {
                    Debug.LogWarning($"Runtime register {guid} is missing.");
                }
            }
            return batch.Length > 0;
        }

        public void WriteFile(string p_path)
        {
            File.WriteAllText(p_path, JsonSerializer.Serialize(this, _options));
        }

        public static SaveRegister ReadFile(string p_path)
        {
            var root = JsonSerializer.Deserialize<SaveRegister>(File.ReadAllText(p_path), _options);
            root.Attach(root);
            return root;
        }

        private void Attach(SaveRegister p_root)
        {
            _root = this == p_root ? null : p_root;
            foreach (SaveRegister child in Children.Values)
            {
                child.Attach(p_root);
            }
            foreach (SaveRegister runtime in Runtime?.Values ?? (IEnumerable<SaveRegister>)Array.Empty<SaveRegister>())
            {
                runtime.Attach(p_root);
            }
        }
    }
}

namespace ElleLia.Core.Functions.Save.Logic
{
    using ElleLia.Core.Save.Logic;

    /// <summary>
    /// Saves one object; a blocked object is left out of the scene save (its owner saves it).
    /// </summary>
    public interface ISaveObjectManager
    {
        void SetBlockSave(bool p_block);
        void SaveObject(ISaveRegisterController p_register);
        void LoadObject(ILoadRegisterController p_register);
    }
}
