// Stand-in for the SDK's data items (sequences, injections, instrument methods with their
// scripts), kept in memory, and their serializable adaptees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Brimerel.Chromeleon.Sdk.AccessLayer;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Mivotor.Common.Serialization;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>Creates data items in an in-memory data vault (file:///DataVault/).</summary>
    public class ItemFactory : IItemFactory
    {
        internal static readonly Uri Root = new Uri("file:///DataVault/");
        private readonly Dictionary<Uri, IDataItem> m_Items = new Dictionary<Uri, IDataItem>();

        public ISequence CreateSequence(string name)
        {
            return Register(new Sequence(this, name));
        }

        public IInjection CreateInjection(string name)
        {
            return Register(new Injection(this, name));
        }

        public IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, ScriptType scriptType)
        {
            return Register(new InstrumentMethod(this, name, new Script()));
        }

        /// <summary>Reads a method script: InstrumentMethod/Stage[@Name]/TimeStep[@Time]/Step[@Name, @Value].</summary>
        public IInstrumentMethod ReadInstrumentMethodFrom(XmlReader reader)
        {
            var root = XElement.Load(reader);
            return Register(new InstrumentMethod(this, (string)root.Attribute("Name") ?? "Method", Script.Parse(root)));
        }

        public bool TryGetItem<T>(Uri url, out T item) where T : class, IDataItem
        {
            IDataItem found;
            lock (m_Items) m_Items.TryGetValue(url, out found);
            item = found as T;
            return item != null;
        }

        /// <summary>Items are kept in memory and changed in place, so nothing is pending.</summary>
        public void Flush()
        {
        }

        internal void Remove(IDataItem item)
        {
            lock (m_Items) m_Items.Remove(item.Url);
        }

        private T Register<T>(T item) where T : IDataItem
        {
            lock (m_Items) m_Items[item.Url] = item;
            return item;
        }
    }

    public abstract class DataItem : IDataItem
    {
        private readonly ItemFactory m_Factory;
        private string m_Name;

        protected DataItem(ItemFactory factory, string name)
        {
            m_Factory = factory;
            m_Name = name;
            Url = new Uri(ItemFactory.Root, GetType().Name + "/" + Guid.NewGuid().ToString("N"));
        }

        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public Uri Url { get; protected set; }

        public bool IsDeleted { get; private set; }

        public void Delete()
        {
            IsDeleted = true;
            m_Factory.Remove(this);
        }

        public void Dispose()
        {
        }
    }

    public class Sequence : DataItem, ISequence
    {
        internal Sequence(ItemFactory factory, string name)
            : base(factory, name)
        {
            Url = new Uri(ItemFactory.Root, "Sequences/" + name);
        }

        public Uri InstrumentUri { get; set; }
    }

    public class Field<T> : IDataField<T>
    {
        public T Value { get; set; }
    }

    public class QuantityField : Field<double>, IQuantityField, IQuantityType
    {
        public QuantityField(Unit unit)
        {
            Unit = unit;
        }

        public IQuantityType CmType { get { return this; } }
        public Unit Unit { get; private set; }
    }

    public class Injection : DataItem, IInjection
    {
        internal Injection(ItemFactory factory, string name)
            : base(factory, name)
        {
            InjectionVolume = new QuantityField(new Types.UnitConverter().GetUnit("µl"));
        }

        public IDataField<string> ReplicateId { get; } = new Field<string>();
        public IDataField<string> InstrumentMethodName { get; } = new Field<string>();
        public IQuantityField InjectionVolume { get; private set; }
        public IDataField<string> Position { get; } = new Field<string>();
        public InjectionType InjectionType { get; set; }
    }

    public class InstrumentMethod : DataItem, IInstrumentMethod
    {
        private static readonly Regex s_ValidName = new Regex(@"^[A-Za-z_][A-Za-z0-9_ .\-]{0,127}$");

        internal InstrumentMethod(ItemFactory factory, string name, Script script)
            : base(factory, name)
        {
            Script = script;
        }

        /// <summary>A name starts with a letter or underscore and holds letters, digits, blanks, '_', '.', '-' (at most 128).</summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (value == null || !s_ValidName.IsMatch(value))
                {
                    throw new ArgumentException("Invalid instrument method name: " + value);
                }

                base.Name = value;
            }
        }

        public IScript Script { get; private set; }

        internal Script ScriptImplementation { get { return (Script)Script; } }
    }

    public class Step : IStep
    {
        public Step(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }

        public override string ToString()
        {
            return Value == null ? Name : Name + " = " + Value;
        }
    }

    public class TimeStep : ITimeStep
    {
        public TimeStep(MethodTime time)
        {
            Time = time;
        }

        public MethodTime Time { get; private set; }
        public IList<IStep> Steps { get; } = new List<IStep>();
    }

    public class Stage : IStage
    {
        public Stage(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public IList<ITimeStep> TimeSteps { get; } = new List<ITimeStep>();
    }

    public class Script : IScript, IStageCollection, IElementFactory
    {
        private readonly List<IStage> m_Stages = new List<IStage>();

        public IStageCollection Stages { get { return this; } }
        public IElementFactory ElementFactory { get { return this; } }

        public IStage GetOrInsertStage(string name)
        {
            var stage = m_Stages.FirstOrDefault(s => s.Name == name);
            if (stage == null)
            {
                stage = new Stage(name);
                m_Stages.Add(stage);
            }

            return stage;
        }

        public IStep CreateStep(string name)
        {
            return new Step(name, null);
        }

        public ITimeStep CreateTimeStep(MethodTime time)
        {
            return new TimeStep(time);
        }

        public IEnumerator<IStage> GetEnumerator()
        {
            return m_Stages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static Script Parse(XElement root)
        {
            var script = new Script();
            foreach (var stageElement in root.Elements("Stage"))
            {
                var stage = script.GetOrInsertStage((string)stageElement.Attribute("Name") ?? "Run");
                foreach (var timeStepElement in stageElement.Elements("TimeStep"))
                {
                    var text = (string)timeStepElement.Attribute("Time");
                    var time = string.IsNullOrEmpty(text) || text == "Initial"
                        ? MethodTime.Initial
                        : MethodTime.FromMinutes(double.Parse(text, CultureInfo.InvariantCulture));
                    var timeStep = new TimeStep(time);
                    foreach (var stepElement in timeStepElement.Elements("Step"))
                    {
                        timeStep.Steps.Add(new Step((string)stepElement.Attribute("Name"), (string)stepElement.Attribute("Value")));
                    }

                    stage.TimeSteps.Add(timeStep);
                }
            }

            return script;
        }

        public string ToXml()
        {
            var root = new XElement("InstrumentMethod",
                m_Stages.Select(stage => new XElement("Stage", new XAttribute("Name", stage.Name),
                    stage.TimeSteps.Select(timeStep => new XElement("TimeStep", new XAttribute("Time", timeStep.Time.ToString()),
                        timeStep.Steps.Select(step => step.Value == null
                            ? new XElement("Step", new XAttribute("Name", step.Name))
                            : new XElement("Step", new XAttribute("Name", step.Name), new XAttribute("Value", step.Value))))))));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>The serializable form of a sequence.</summary>
    [CmDataContract]
    public class SequenceAdaptee
    {
        [CmDataMember] public string Name { get; set; }
        [CmDataMember] public string Url { get; set; }
        [CmDataMember] public string InstrumentUri { get; set; }
    }

    /// <summary>The serializable form of an injection.</summary>
    [CmDataContract]
    public class InjectionAdaptee
    {
        [CmDataMember] public string ReplicateId { get; set; }
        [CmDataMember] public string Name { get; set; }
        [CmDataMember] public string InstrumentMethodName { get; set; }
        [CmDataMember] public string Volume { get; set; }
        [CmDataMember] public string VolumeUnit { get; set; }
        [CmDataMember] public string Position { get; set; }
        [CmDataMember] public string InjectionType { get; set; }
    }

    /// <summary>The serializable method: its name and its script as XML.</summary>
    [CmDataContract]
    public class MethodContent
    {
        [CmDataMember] public string Name { get; set; }
        [CmDataMember] public string Script { get; set; }
    }

    /// <summary>The serializable form of an instrument method.</summary>
    [CmDataContract]
    public class InstrumentMethodAdaptee
    {
        [CmDataMember] public MethodContent Method { get; set; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    using Brimerel.Chromeleon.Sdk.Data;

    /// <summary>Gives the serializable object behind an SDK item.</summary>
    public static class AdapteeExtensions
    {
        public static SequenceAdaptee GetAdaptee(this ISequence sequence)
        {
            return new SequenceAdaptee
            {
                Name = sequence.Name,
                Url = sequence.Url.ToString(),
                InstrumentUri = sequence.InstrumentUri == null ? null : sequence.InstrumentUri.ToString(),
            };
        }

        public static InjectionAdaptee GetAdaptee(this IInjection injection)
        {
            return new InjectionAdaptee
            {
                ReplicateId = injection.ReplicateId.Value,
                Name = injection.Name,
                InstrumentMethodName = injection.InstrumentMethodName.Value,
                Volume = injection.InjectionVolume.Value.ToString("R", CultureInfo.InvariantCulture),
                VolumeUnit = injection.InjectionVolume.CmType.Unit.ToString(),
                Position = injection.Position.Value,
                InjectionType = injection.InjectionType.ToString(),
            };
        }

        public static InstrumentMethodAdaptee GetAdaptee(this IInstrumentMethod method)
        {
            return new InstrumentMethodAdaptee
            {
                Method = new MethodContent { Name = method.Name, Script = ((Script)method.Script).ToXml() },
            };
        }
    }
}
