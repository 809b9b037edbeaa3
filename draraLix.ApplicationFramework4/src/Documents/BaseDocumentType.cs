using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face;

using AppResources = draraLix.ApplicationFramework4.Resources.Messages;

namespace draraLix.ApplicationFramework4.Documents
{
	public abstract class BaseDocumentType : IDocumentType, IIconProvider
	{
		/// <summary>
		/// Shared by all instances and keyed by the concrete type, so numbering continues across
		/// instances of the same type; it is not synchronised.
		/// </summary>
		private static Dictionary<Type, int> _unsavedCounterMap = new Dictionary<Type, int>();

		public virtual string Name
		{
			get { return this.GetType().FullName; }
		}

		public abstract string Title
		{
			get;
		}

		/// <summary>
		/// Kann mehrere Extensions enthalten, die mit Semikola getrennt sind.
		/// </summary>
		public abstract string FileFilter
		{
			get;
		}

		public virtual DocumentTypeCapabilities Capabilities
		{
			get { return DocumentTypeCapabilities.CanCreate | DocumentTypeCapabilities.CanOpen | DocumentTypeCapabilities.CanSave; }
		}

		/// <summary>
		/// Erzeugt ein neues (leeres) Dokument dieses Plugin-Typs.
		/// </summary>
		/// <returns>Neues (leeres) Document von diesem Pluginnen-Dokumenttyp.</returns>
		public virtual Document CreateNewDocument()
		{
			return new Document(this);
		}

		/// <summary>
		/// Gibt an, ob das Dokumentpluginn angegebene Datei oeffnen kann.
		/// </summary>
		/// <param name="location">Pfad zur Datei, deren Oeffenbarkeit getestet werden soll.</param>
		/// <param name="hint">Optionales Hinweis-Dokument.</param>
		/// <returns>True - kann Datei anhand von location oeffnen. False - kann Datei nicht oeffnen.</returns>
		public virtual bool CanOpenDocument(string location, ref Document hint)
		{
			bool canOpen = false;

			draraLix.IO.Path locationPath = new draraLix.IO.Path(location);

			// For example "*.txt; *.log" gives two filters, each trimmed; empty entries are
			// dropped and the first match ends the loop.
			string[] filters = this.FileFilter.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < filters.Length && !canOpen; i++)
			{
				string filter = filters[i].Trim();
				canOpen = locationPath.MatchesFilter(filter);
			}

			return canOpen;
		}

		protected internal static void DisposeHintDocument(Document hint)
		{
			IDisposable disposable = hint as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		/// <summary>
		/// Reuses a hint that is already a StreamDocument by rewinding it; otherwise the file is
		/// opened read-only and the new document is handed back through hint.
		/// </summary>
		protected static StreamDocument CreateStreamHintDocument(string location, ref Document hint)
		{
			StreamDocument streamDocument = hint as StreamDocument;
			if (streamDocument == null)
			{
				streamDocument = new StreamDocument(new FileStream(location, FileMode.Open, FileAccess.Read), true);
				hint = streamDocument;
			}
			else
			{
				streamDocument.Stream.Position = 0;
			}

			return streamDocument;
		}

		/// <summary>
		/// (Falls noetig) oeffnet Datei in angegebener Adresse und erzeugt ein neues Document fuer geoeffnete Datei
		/// </summary>
		/// <param name="location">Datei, die geoeffnet werden soll</param>
		/// <param name="hint">Document-Objekt (fuer Task), bietet bei Oeffnungsanfrage Informationen ueber zu oeffnende Datei. Kann auch ein StreamDocument sein, ist zweckmaessiger beim Laden aus einem write-protected File.</param>
		/// <returns>Das neue Document, welches die geoeffnete Datei repraesentiert (siehe Opening documents)</returns>
		public virtual Document OpenDocument(string location, Document hint)
		{
			return new Document(this, location); 
		}

		/// <summary>
		/// Ob das Dokumentplugin eine neue Datei unter angegebenem Pfad erzeugen und dann (selbst oder durch weitere Aktionen) auch speichern kann.
		/// Falls Datei bereits existiert, wird sie (eventuell) veraendert.
		/// </summary>
		/// <param name="document">Document, mit Hilfe dessen die Datei gespeichet werden soll</param>
		/// <returns>True - Document kann auf die Datei gespeichert werden, False - Document kann nicht auf andere Datei gespeichert werden</returns>
		public virtual bool CanSaveDocument(Document document)
		{
			return false;
		}


		public virtual void SaveDocument(Document document, string location)
		{
		}


		private int IncrementUnsavedCounter(Type type)
		{
			int prevValue;
			if (!_unsavedCounterMap.TryGetValue(type, out prevValue))
			{
				prevValue = 0;
			}
			_unsavedCounterMap[type] = ++prevValue;

			return prevValue;
		}

		/// <summary>
		/// Every call uses up a number, e.g. a base of "Doc" gives "Doc1" and then "Doc2", even
		/// when a title is thrown away.
		/// </summary>
		public virtual string GetUnsavedTitle()
		{
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}", this.UnsavedTitleBase, this.IncrementUnsavedCounter(this.GetType()));
		}

		protected virtual string UnsavedTitleBase
		{
			get { return AppResources.Document_UnsavedTitle; }
		}

		/// <summary>
		/// Any failure while loading the resource gives null instead of an exception.
		/// </summary>
		public virtual Image SmallIcon
		{
			get
			{
                //SecureCoding
				try
				{
					return Resources.Images.FileNewCommand16;
				}
				catch
				{ }
				return null;
			}
		}

		public virtual Image LargeIcon
		{
			get
			{
				//SecureCoding
				try
				{
					return Resources.Images.FileNewCommand32;
				}
				catch
				{ }
				return null;
			}
		}
	}
}
