using System;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>Whether a command handler may run a command now.</summary>
    public enum MayExecuteResult
    {
        Execute,
        Disabled,
        Unknown
    }

    /// <summary>
    /// A named command that can be undone: the undo is the command named by UndoName. The labels
    /// are the texts shown for the command and for its undo.
    /// </summary>
    public interface IChangeCommand
    {
        string Name { get; }
        string UndoName { get; }
        string Label { get; }
        string UndoLabel { get; }
        IChangeCommand CreateUndoCommand();
    }

    /// <summary>A change command that carries no value.</summary>
    public class SimpleChangeCommand : IChangeCommand
    {
        public SimpleChangeCommand(string name, string undoName, string label, string undoLabel)
        {
            Name = name;
            UndoName = undoName;
            Label = label;
            UndoLabel = undoLabel;
        }

        public string Name { get; }
        public string UndoName { get; }
        public string Label { get; }
        public string UndoLabel { get; }

        public virtual IChangeCommand CreateUndoCommand()
        {
            return new SimpleChangeCommand(UndoName, Name, UndoLabel, Label);
        }

        public override string ToString() { return Name; }
    }

    /// <summary>A change command that sets a value; its undo sets the old value back.</summary>
    public class ChangeCommand<T> : SimpleChangeCommand
    {
        public ChangeCommand(string name, string undoName, string label, string undoLabel, T newValue, T oldValue)
            : base(name, undoName, label, undoLabel)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public T NewValue { get; }
        public T OldValue { get; }

        public override IChangeCommand CreateUndoCommand()
        {
            return new ChangeCommand<T>(UndoName, Name, UndoLabel, Label, OldValue, NewValue);
        }
    }
}
