using System;
using System.Collections.Generic;
using System.Collections;
using draraLix.ApplicationFramework4.Configuration;

namespace draraLix.ApplicationFramework4.Documents
{

  /// <summary>
  /// Implicitly converts to its Document, so items can be passed where a Document is expected.
  /// </summary>
  public sealed class MruItem
  {
    public Document Document { get; private set; }
    public bool Pinned { get; set; }

    internal MruItem(Document document) { this.Document = document; }

    #region Implicit cast to result

    public static implicit operator Document(MruItem item)
    {
      return item.Document;
    }

    #endregion
  }

  /// <summary>
  /// Most recent first, with at most Capacity entries, except that pinned items are never dropped.
  /// Mutating IList members throw, apart from Clear, Remove and Add(Document).
  /// </summary>
  public sealed class MruList: IList<MruItem>
  {
    #region Properties

    private string _configurationSectionName = DocumentManager.DOCUMENT_MANAGER_SECTION_NAME;

    private ConfigurationPersistence ConfigurationPersistence { get; set; }

    #region Capacity

    public int Capacity
    {
      get { return _capacity; }
      set
      {
        // Shrinking truncates from the end, pinned items included, unlike CheckFallOffItems.
        if (value < _list.Count)
        {
          _list.RemoveRange(value, _list.Count - value);
        }
        _capacity = value;
      }
    }

    #endregion

    #endregion

    #region Constructor

    internal MruList()
    {
      _capacity = 10;
      _list = new List<MruItem>(_capacity);

      ConfigurationPersistence = ConfigurationPersistence.Default;
    }
    #endregion

    #region Insert

    /// <summary>
    /// Known documents move to the front; new ones go to the front only if there is room or an
    /// unpinned item can be dropped.
    /// </summary>
    internal void InsertDocument(Document doc)
    {
      int docIndex = _list.FindIndex(item => item.Document.Equals(doc));
      if (docIndex < 0)
      {
        // Check if the documents fits in list
        if (CanAddNewItem())
        {
          // Add to the begining of the list
          _list.Insert(0, new MruItem(doc));        
          CheckFallOffItems();
        }
      }
      else
      {
        // Move to the begining of the list
        var item = _list[docIndex];
        _list.RemoveAt(docIndex);
        _list.Insert(0, item);
      }
    }

    /// <summary>
    /// Checks if the list is under capacity or holds an unpinned item
    /// </summary>
    private bool CanAddNewItem()
    {
      if (_list.Count < _capacity)
      {
        return true;
      }
      else
      {
        foreach (var item in _list)
        {
          if (!item.Pinned)
          {
            return true;
          }
        }
      }
      return false;      
    }

    /// <summary>
    /// Removes items from the end of the list when the item count
    /// is above capacity. Skip pinned items from removal.
    /// </summary>
    private void CheckFallOffItems()
    {
      // Drops the last unpinned item until the count fits; when only pinned items remain, the list
      // can stay above capacity.
      while (_list.Count > _capacity)
      {
        int index = _list.FindLastIndex(item => !item.Pinned);

        if (index < 0)
        {
          // No fall off items found
          return;
        }

        _list.RemoveAt(index);
      }
    }

    #endregion

    #region IList<MruItem> Members

    public int IndexOf(MruItem item)
    {
      throw new NotImplementedException();
    }

    public void Insert(int index, MruItem item)
    {
      throw new NotImplementedException();
    }

    public void RemoveAt(int index)
    {
      throw new NotImplementedException();
    }

    public MruItem this[int index]
    {
      get { return _list[index]; }
      set { throw new NotImplementedException(); }
    }

    #endregion

    #region ICollection<MruItem> Members

    public void Add(MruItem item)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Appends at the end instead of the front, and ignores duplicates.
    /// </summary>
    public void Add(Document doc)
    {
      int docIndex = _list.FindIndex(item => item.Document.Equals(doc));
      if (docIndex < 0 && CanAddNewItem())
      {
        _list.Add(new MruItem(doc));
        CheckFallOffItems();
      }

    }

    public void Clear()
    {
      _list.Clear();
    }

    public bool Contains(MruItem item)
    {
      return _list.Contains(item);
    }

    public void CopyTo(MruItem[] array, int arrayIndex)
    {
      _list.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return _list.Count; }
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public bool Remove(MruItem item)
    {
      return _list.Remove(item);
    }

    #endregion

    #region IEnumerable<MruItem> Members

    public IEnumerator<MruItem> GetEnumerator()
    {
      return (IEnumerator<MruItem>)_list.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return ((IEnumerable)_list).GetEnumerator();
    }

    #endregion

    private List<MruItem> _list;
    private int _capacity;

    #region Save and Load
    #region Save Config Delegate
    /// <summary>
    /// Called by the configuration manager when the mru settings should be saved
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal void ConfigurationManager_SavingConfiguration(object sender, ConfigurationEventArgs e)
    {
      if (ConfigurationManager.MatchesPersistenceLevel(e.ConfigurationLevel, this.ConfigurationPersistence, ConfigurationLevel.Anonymous))
      {
        //Called by AppFramework with the correct configuration instance
        SaveConfiguration(e.Configuration);
      }
    }
    #endregion
    #region Load Config Delegate
    /// <summary>
    /// Called by the configuration manager when the mru settings should be loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal void ConfigurationManager_LoadingConfiguration(object sender, ConfigurationEventArgs e)
    {
      if (ConfigurationManager.MatchesPersistenceLevel(e.ConfigurationLevel, this.ConfigurationPersistence, ConfigurationLevel.Anonymous))
      {
        //Called by AppFramework with the correct configuration instance
        LoadConfiguration(e.Configuration);
      }
    }
    #endregion
    #region Load Configuration
    /// <summary>
    /// Loads the configuration settings and populates the mru from the configuration.
    /// This method is called from <see cref="ConfigurationManager_LoadingConfiguration"/>.
    /// </summary>
    /// <param name="configuration"></param>
    private void LoadConfiguration(System.Configuration.Configuration configuration)
    {
      if (configuration != null)
      {
        var mruSection = configuration.GetSection(_configurationSectionName) as DocumentManagerConfiguration;
        if (mruSection != null)
        {
          // Stored entries are appended in their stored order (most recent first), keeping their
          // pins.
          foreach (var item in mruSection.MruList)
          {
            this.Add(item.Document);
            var loaded = _list.Find(i => i.Document.Equals(item.Document));
            if (loaded != null) loaded.Pinned = item.Pinned;
          }
        }
      }
    }
    #endregion
    #region Save Configuration
    /// <summary>
    /// Saves the mru list as a section of the given configuration
    /// </summary>
    /// <param name="configuration"></param>
    private void SaveConfiguration(System.Configuration.Configuration configuration)
    {
      if (configuration != null)
      {
        // A section loaded from the file is updated in place; Mono cannot add a section again
        // under the name of one removed from a loaded file.
        var mruSection = configuration.GetSection(_configurationSectionName) as DocumentManagerConfiguration;
        if (mruSection == null)
        {
          // The old section is removed first, because adding a section with an existing name throws.
          configuration.Sections.Remove(_configurationSectionName);
          mruSection = new DocumentManagerConfiguration();
          configuration.Sections.Add(_configurationSectionName, mruSection);
        }
        mruSection.MruList = this;
      }
    }
    #endregion
    #endregion

  }
}
