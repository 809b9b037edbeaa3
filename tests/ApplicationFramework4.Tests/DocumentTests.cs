using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Modules;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>Documents of the caller's type through the File commands, the file dialogs and the save prompt.</summary>
    public class DocumentTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "af4-notes-" + Guid.NewGuid().ToString("N"));

        public DocumentTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        string Note(string name, string text = null)
        {
            string path = Path.Combine(_folder, name);
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        static void Notes(AppFramework app) { app.DocumentManager.DocumentTypes.Add(new NoteDocumentType()); }

        static NoteDocument Active(AppFramework app) { return (NoteDocument)app.DocumentManager.ActiveDocument; }

        static void Type(NoteDocument note, string text)
        {
            note.Text = text;
            note.IsModified = true;
        }

        [Fact]
        public void NotesAreCreatedSavedOpenedClosedAndRemembered()
        {
            Program.ForgetSettings();
            string first = Note("first.note"), second = Note("second.note", "from disk");
            var face = new TestFace();
            Program.Run(app =>
            {
                var commands = app.CommandManager.Commands;
                commands["File.New"].Execute();
                Type(Active(app), "typed");
                User.WillChooseFile("Save File As", first);
                commands["File.SaveAs"].Execute();
                Assert.Equal("typed", File.ReadAllText(first));
                Assert.Equal("first", Active(app).Title);
                Assert.False(Active(app).IsModified);

                User.WillChooseFile("Open File", second);
                commands["File.Open"].Execute();
                Assert.Equal("from disk", Active(app).Text);
                Assert.Single(app.DocumentManager.Documents);

                Type(Active(app), "changed");
                Active(app).Close();
                Assert.Empty(app.DocumentManager.Documents);
                app.DocumentManager.MruList[1].Pinned = true;
            }, Notes, face);
            Assert.Equal(new[] { "second" }, face.SavePrompts);
            Assert.Equal("changed", File.ReadAllText(second));

            MruItem[] recent = null;
            Program.Run(app => recent = app.DocumentManager.MruList.ToArray());
            Assert.Equal(new[] { second, first }, recent.Select(i => i.Document.Location));
            Assert.Equal(new[] { false, true }, recent.Select(i => i.Pinned));
        }

        [Fact]
        public void FileNoTypeCanOpenIsReported()
        {
            string text = Note("readme.txt", "text");
            Program.Run(app =>
            {
                var ex = Assert.Throws<DocumentManagerException>(() => app.DocumentManager.OpenDocument(text));
                Assert.Equal("File type not handled by the document manager.", ex.Message);
                Assert.Null(app.DocumentManager.ActiveDocument);
            }, Notes);
        }

        [Fact]
        public void ClosingAModifiedNoteCanBeCancelledOrDiscarded()
        {
            string path = Note("kept.note", "saved text");
            var face = new TestFace();
            Program.Run(app =>
            {
                var note = (NoteDocument)app.DocumentManager.OpenDocument(path);
                Type(note, "draft");
                face.SaveAnswer = DialogResult.Cancel;
                Assert.Throws<OperationCanceledException>(() => note.Close());
                Assert.Same(note, app.DocumentManager.ActiveDocument);

                face.SaveAnswer = DialogResult.No;
                note.Close();
                Assert.Empty(app.DocumentManager.Documents);
            }, Notes, face);
            Assert.Equal("saved text", File.ReadAllText(path));
            Assert.Equal(new[] { "kept", "kept" }, face.SavePrompts);
        }

        [Fact]
        public void ExitWaitsWhileTheUserCancelsSavingAModifiedNote()
        {
            string path = Note("open.note", "saved text");
            var face = new TestFace();
            Program.Run(app =>
            {
                Type((NoteDocument)app.DocumentManager.OpenDocument(path), "draft");
                face.SaveAnswer = DialogResult.Cancel;
                app.CommandManager.Commands["Application.Exit"].Execute();
                Assert.Equal(ModuleState.Running, app.ModuleManager.Modules["Main"].State);
                Assert.Single(app.DocumentManager.Documents);
                face.SaveAnswer = DialogResult.Yes;
            }, Notes, face);
            Assert.Equal("draft", File.ReadAllText(path));
        }

        [Fact]
        public void WithSeveralDocumentsSaveAllWritesEveryModifiedNote()
        {
            string one = Note("one.note", "1"), two = Note("two.note", "2");
            var face = new TestFace();
            Program.Run(app =>
            {
                Type((NoteDocument)app.DocumentManager.OpenDocument(one), "one changed");
                Type((NoteDocument)app.DocumentManager.OpenDocument(two), "two changed");
                Assert.Equal(2, app.DocumentManager.Documents.Count);
                Assert.True(app.CommandManager.Commands["File.SaveAll"].Execute());
            }, app => { Notes(app); app.DocumentManager.SupportsMultipleDocuments = true; }, face);
            Assert.Equal("one changed", File.ReadAllText(one));
            Assert.Equal("two changed", File.ReadAllText(two));
            Assert.Empty(face.SavePrompts);
        }

        [Fact]
        public void CancelledOpenDialogOpensNothing()
        {
            Program.Run(app =>
            {
                User.WhenShown(f => f.Text == "Open File", dialog => dialog.CancelButton.PerformClick());
                app.CommandManager.Commands["File.Open"].Execute();
                Assert.Null(app.DocumentManager.ActiveDocument);
            }, Notes);
        }
    }
}
