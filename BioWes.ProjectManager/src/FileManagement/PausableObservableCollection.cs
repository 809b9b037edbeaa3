/*
 * While SuppressEvents is true, this observable collection drops its collection and property
 * change notifications; they are not queued, so turning it off raises nothing for earlier edits.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BioWes.ProjectManager.FileManagement
{
	public class PausableObservableCollection<T> : ObservableCollection<T>
	{

		public bool SuppressEvents { get; set; }

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!SuppressEvents)
				base.OnCollectionChanged(e);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!SuppressEvents)
				base.OnPropertyChanged(e);
		}
	}
}
