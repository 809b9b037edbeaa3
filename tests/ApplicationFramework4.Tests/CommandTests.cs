using System.Collections.Generic;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Undo;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>The standard commands, their handlers, targets, substitution and the undo manager.</summary>
    public class CommandTests
    {
        static readonly string[] StandardNames =
        {
            "Application.Exit", "User.Logon", "User.Logoff", "User.LogonToggle",
            "Edit.Copy", "Edit.Cut", "Edit.Paste", "Edit.Undo", "Edit.Redo", "Edit.Repeat", "Edit.RedoOrRepeat",
            "Edit.Delete", "Edit.Find", "File.New", "File.Open", "File.Save", "File.SaveAll", "File.SaveAs",
            "File.Print", "Help.About", "Help.Context", "Tools.Options",
        };

        [Fact]
        public void StandardCommandsExecuteThroughHandlersTargetsSubstitutesAndUndo()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var commands = app.CommandManager.Commands;
                foreach (string name in StandardNames) Assert.Equal(name, commands[name].Name);
                Assert.Null(commands["No.Such"]);

                // No default action: disabled until a handler subscribes, then the handler runs.
                var print = commands["File.Print"];
                Assert.False(print.Execute());
                print.Executed += (s, e) => log.Add("print");
                Assert.True(print.Execute());

                // Clipboard and edit commands go to the target the lookup finds.
                var editor = new Editor(log) { CanCopy = true, CanDelete = true };
                app.CommandManager.AddCommandTargetLookup(new Lookup(editor));
                Assert.True(commands["Edit.Copy"].Execute());
                Assert.False(commands["Edit.Paste"].Execute());
                Assert.True(commands["Edit.Delete"].Execute());

                // Substituted: Delete now runs the module's own command.
                commands.Add(new ArchiveCommand(log));
                ((StandardCommand)commands["Edit.Delete"]).SubstituteCommand = commands["Notes.Archive"];
                Assert.True(commands["Edit.Delete"].Execute());

                // Undo, redo and repeat work on the current undo manager.
                Assert.False(commands["Edit.Undo"].Enabled);
                app.UndoManager.Push(new Typing("Typing", log));
                Assert.Equal("Typing", ((IVisualCommand)commands["Edit.Undo"]).ToolTip);
                Assert.True(commands["Edit.Undo"].Execute());
                Assert.True(commands["Edit.Redo"].Execute());
                Assert.True(commands["Edit.Repeat"].Execute());
                Assert.False(commands["File.Save"].Enabled);
            });
            Assert.Equal(new[] { "print", "copy", "delete", "archive", "undo Typing", "redo Typing", "commit Typing", "repeat Typing" }, log);
        }

        [Fact]
        public void HandlerThatLeavesTheEventUnhandledGetsTheDefaultActionToo()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var undo = app.CommandManager.Commands["Edit.Undo"];
                undo.Executed += (s, e) => { log.Add("handler"); e.Handled = false; };
                app.UndoManager.Push(new Typing("Typing", log));
                undo.Execute();
            });
            Assert.Equal(new[] { "handler", "undo Typing" }, log);
        }

        [Fact]
        public void NewestLookupWinsUnlessItsTargetDeclinesTheCommand()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var copy = app.CommandManager.Commands["Edit.Copy"];
                Assert.False(copy.Execute());

                var older = new Editor(log, "older") { CanCopy = true };
                var newer = new Editor(log, "newer") { CanCopy = true };
                app.CommandManager.AddCommandTargetLookup(new Lookup(older));
                app.CommandManager.AddCommandTargetLookup(new Lookup(newer));
                copy.Execute();
                newer.Declines = true;
                copy.Execute();
            });
            Assert.Equal(new[] { "newer copy", "older copy" }, log);
        }

        [Fact]
        public void TargetWithoutClipboardSupportDecidesThroughItsCommandMethods()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var target = new PlainTarget(log);
                app.CommandManager.AddCommandTargetLookup(new Lookup(target));
                var cut = app.CommandManager.Commands["Edit.Cut"];
                Assert.False(cut.Execute());
                target.Enabled = true;
                Assert.True(cut.Execute());
            });
            Assert.Equal(new[] { "execute Edit.Cut" }, log);
        }

        [Fact]
        public void RedoOrRepeatRedoesWhileThereIsSomethingToRedo()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var redoOrRepeat = app.CommandManager.Commands["Edit.RedoOrRepeat"];
                app.UndoManager.Push(new Typing("Typing", log));
                app.UndoManager.Undo();
                redoOrRepeat.Execute();
                redoOrRepeat.Execute();
            });
            Assert.Equal(new[] { "undo Typing", "redo Typing", "commit Typing", "repeat Typing" }, log);
        }

        [Fact]
        public void NewActionClearsRedoAndTheOldestActionFallsOff()
        {
            var log = new List<string>();
            var undo = new UndoManager { Capacity = 2 };
            undo.Push(new Typing("a", log));
            undo.Push(new Typing("b", log));
            undo.Undo();
            Assert.True(undo.CanRedo);
            undo.Push(new Typing("c", log));
            undo.Push(new Typing("d", log));
            Assert.False(undo.CanRedo);
            undo.Undo(5);
            Assert.Equal(new[] { "commit a", "undo b", "commit a", "commit c", "undo d", "undo c" }, log);
        }

        [Fact]
        public void UpdateReportsWhetherTheEnabledStateChanged()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var commands = app.CommandManager.Commands;
                var editor = new Editor(log);
                var plain = new PlainTarget(log);
                app.CommandManager.AddCommandTargetLookup(new Lookup(editor));
                var copy = commands["Edit.Copy"];
                var delete = commands["Edit.Delete"];
                var cut = (TargetedCommand)commands["Edit.Cut"];
                cut.Target = plain;
                copy.Update(); delete.Update(); cut.Update();
                Assert.Equal(new[] { false, false, false }, new[] { copy.Update(), delete.Update(), cut.Update() });

                editor.CanCopy = true;
                editor.CanDelete = true;
                plain.Enabled = true;
                Assert.Equal(new[] { true, true, true }, new[] { copy.Update(), delete.Update(), cut.Update() });
                Assert.Equal(new[] { false, false, false }, new[] { copy.Update(), delete.Update(), cut.Update() });
            });
        }

        [Fact]
        public void AddOrReplaceKeepsTheCommandList()
        {
            Program.Run(app =>
            {
                var commands = app.CommandManager.Commands;
                int count = commands.Count;
                var oldPrint = commands["File.Print"];
                var print = commands.AddOrReplace(typeof(FilePrintCommand));
                var notes = commands.AddOrReplace(typeof(NotesCommand));
                Assert.Equal(count + 1, commands.Count);
                Assert.Contains(print, commands);
                Assert.DoesNotContain(oldPrint, commands);
                Assert.Same(notes, commands[commands.Count - 1]);

                var own = new CommandCollection(app.CommandManager);
                Assert.Same(own.AddOrReplace(typeof(NotesCommand)), own["Notes.Open"]);
                Assert.Equal(1, own.Count);
            });
        }

        [Fact]
        public void ZeroCapacityKeepsNoUndo()
        {
            var undo = new UndoManager { Capacity = 0 };
            undo.Push(new Typing("a", new List<string>()));
            Assert.False(undo.CanUndo);
        }

        // A focused editor: the command target the face's lookup finds.
        class Editor : ICommandTarget, ISupportsClipboardOperations, ISupportsEditOperations
        {
            readonly List<string> _log;
            readonly string _prefix;
            public Editor(List<string> log, string name = null) { _log = log; _prefix = name == null ? "" : name + " "; }
            public bool Declines { get; set; }
            public bool CanCut { get; set; }
            public bool CanCopy { get; set; }
            public bool CanPaste { get; set; }
            public bool CanDelete { get; set; }
            public bool CanFind { get; set; }
            public void ClipboardCut() { _log.Add(_prefix + "cut"); }
            public void ClipboardCopy() { _log.Add(_prefix + "copy"); }
            public void ClipboardPaste() { _log.Add(_prefix + "paste"); }
            public void EditDelete() { _log.Add(_prefix + "delete"); }
            public void EditFind() { _log.Add(_prefix + "find"); }
            public bool HandlesCommand(ICommand command) { return !Declines; }
            public bool UpdateCommand(ICommand command) { return true; }
            public void ExecuteCommand(ICommand command) { _log.Add(_prefix + "execute " + command.Name); }
        }

        class PlainTarget : ICommandTarget
        {
            readonly List<string> _log;
            public PlainTarget(List<string> log) { _log = log; }
            public bool Enabled { get; set; }
            public bool HandlesCommand(ICommand command) { return true; }
            public bool UpdateCommand(ICommand command) { return Enabled; }
            public void ExecuteCommand(ICommand command) { _log.Add("execute " + command.Name); }
        }

        class Lookup : ICommandTargetLookup
        {
            readonly ICommandTarget _target;
            public Lookup(ICommandTarget target) { _target = target; }
            public ICommandTarget LookupCommandTarget(ICommand command) { return _target; }
        }

        // A module's own command.
        class ArchiveCommand : StandardEmbeddedCommand
        {
            readonly List<string> _log;
            public ArchiveCommand(List<string> log) { _log = log; }
            public override string Name { get { return "Notes.Archive"; } }
            public override void ExecuteDefault() { _log.Add("archive"); }
        }

        class NotesCommand : StandardEmbeddedCommand
        {
            public override string Name { get { return "Notes.Open"; } }
        }

        class Typing : IUndoItem
        {
            readonly List<string> _log;
            public Typing(string title, List<string> log) { Title = title; _log = log; }
            public string Title { get; private set; }
            public bool CanRepeat { get { return true; } }
            public void Undo() { _log.Add("undo " + Title); }
            public void Redo() { _log.Add("redo " + Title); }
            public void Repeat() { _log.Add("repeat " + Title); }
            public void Commit() { _log.Add("commit " + Title); }
        }
    }
}
