/*
 * Keeps an ordered list of QueryParameter objects behind the ADO.NET DbParameterCollection
 * contract for a SqlQuery. The list is created on the first Add, Insert or SyncRoot access, and
 * the other members treat a missing list as empty. Lookups by name scan the list with an exact
 * string comparison and return the first match. The collection holds a reference back to its
 * query, so ProvideValues can hand the filling of values to SqlQuery.Parameters_ProvideValues,
 * while CopyTo turns each entry into a provider-specific parameter on a DbCommand.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections;

namespace draraLix.Data.Common
{
  /// <summary>
  /// Implements a specialized collection of <b>QueryParameter</b> objects.
  /// </summary>
  public sealed class QueryParameterCollection : DbParameterCollection
  {
    List<QueryParameter> _innerList;
    SqlQuery _query;

    internal QueryParameterCollection(SqlQuery query)
      : base()
    {
      _query = query;
    }

    public override int Add(object value)
    {
      if (_innerList == null)
      {
        _innerList = new List<QueryParameter>();
      }
      // The cast throws InvalidCastException for anything but a QueryParameter; the returned value
      // is the position of the new entry.
      _innerList.Add((QueryParameter)value);
      return _innerList.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object item in values)
      {
        Add(item);
      }
    }

    public override void Clear()
    {
      if (_innerList != null)
      {
        _innerList.Clear();
      }
    }

    public override bool Contains(string value)
    {
      return (IndexOf(value) >= 0);
    }

    public override bool Contains(object value)
    {
      return (IndexOf(value) >= 0);
    }

    public override void CopyTo(Array array, int index)
    {
      if (_innerList != null)
      {
        ((ICollection)_innerList).CopyTo(array, index);
      }
    }

    public override int Count
    {
      get
      {
        if (_innerList != null)
        {
          return _innerList.Count;
        }
        else
        {
          return 0;
        }
      }
    }

    public override IEnumerator GetEnumerator()
    {
      if (_innerList == null)
      {
        return new QueryParameter[0].GetEnumerator();
      }
      else
      {
        return _innerList.GetEnumerator();
      }
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
      {
        // Unlike RemoveAt(string), a missing name is an error here; the same happens when the list
        // was never created, since IndexOf then returns -1.
        throw new IndexOutOfRangeException();
      }            
      return _innerList[index];
    }

    protected override DbParameter GetParameter(int index)
    {
      if (_innerList == null || index < 0 || index >= _innerList.Count)
      {
        throw new IndexOutOfRangeException();
      }            
      return _innerList[index];
    }

    public override int IndexOf(string parameterName)
    {
      int index = -1;
      if (_innerList != null)
      {
        for (int i = 0; i < _innerList.Count; i++)
        {
          // String.Equals compares ordinally and case-sensitively, so "id" and "Id" are different
          // parameters.
          if (String.Equals(_innerList[i].ParameterName, parameterName))
          {
            index = i;
            break;
          }
        }
      }
      return index;
    }

    public override int IndexOf(object value)
    {
      int index = -1;
      // A null value reports -1 instead of throwing, while any other object that is not a
      // QueryParameter is rejected with ArgumentException.
      if (value != null)
      {
        QueryParameter parameter = value as QueryParameter;
        if (parameter == null)
        {
          throw new ArgumentException();
        }
        if (_innerList != null)
        {
          index = _innerList.IndexOf(parameter);
        }
      }
      return index;
    }

    public override void Insert(int index, object value)
    {
      if (_innerList == null)
      {
        _innerList = new List<QueryParameter>();
      }
      // Insert follows List.Insert rules: an index from 0 to Count is accepted, and anything else
      // throws ArgumentOutOfRangeException.
      _innerList.Insert(index, (QueryParameter)value);
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }

    public override void Remove(object value)
    {
      if (_innerList != null)
      {
        // List.Remove returns false for an absent item, so removing an unknown parameter does
        // nothing.
        _innerList.Remove((QueryParameter)value);
      }
    }

    public override void RemoveAt(string parameterName)
    {
      int index = IndexOf(parameterName);
      // Unknown names are ignored silently; the index check also guards against the list being
      // null.
      if (index >= 0)
      {
        _innerList.RemoveAt(index);
      }
    }

    public override void RemoveAt(int index)
    {
      if (_innerList != null)
      {
        _innerList.RemoveAt(index);
      }
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
      {
        throw new IndexOutOfRangeException();
      }            
      _innerList[index] = (QueryParameter)value;
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      if (_innerList == null || index < 0 || index >= _innerList.Count)
      {
        throw new IndexOutOfRangeException();
      }            
      _innerList[index] = (QueryParameter)value;
    }

    public override object SyncRoot
    {
      get 
      {
        if (_innerList == null)
        {
          // Creating the list here keeps the returned lock object the same for the whole life of
          // the collection.
          _innerList = new List<QueryParameter>();
        }
        return ((ICollection)_innerList).SyncRoot;
      }
    }

    /// <summary>
    /// Gets or sets the <b>QueryParameter</b> at the specified index.
    /// </summary>
    public QueryParameter this[int index]
    {
      get
      {
        return (QueryParameter)GetParameter(index);
      }
      // Setting goes through SetParameter, which only replaces an existing slot; new parameters
      // must be added with Add or Insert.
      set
      {
        SetParameter(index, value);
      }
    }

    /// <summary>
    /// Gets or sets the <b>QueryParameter</b> with the specified name.
    /// </summary>
    public QueryParameter this[string parameterName]
    {
      get
      {
        return (QueryParameter)GetParameter(parameterName);
      }
      set
      {
        SetParameter(parameterName, value);
      }
    }

    public void CopyTo(DbCommand command)
    {
      CopyTo(() => command.CreateParameter(), command.Parameters);
    }

    void CopyTo(DbProviderFactory factory, DbParameterCollection targetCollection)
    {
      CopyTo(() => factory.CreateParameter(), targetCollection);
    }

    void CopyTo(Func<DbParameter> factoryMethod, DbParameterCollection targetCollection)
    {
      if (_innerList != null)
      {
        for (int i = 0; i < _innerList.Count; i++)
        {
          QueryParameter qp = _innerList[i];
          // Each QueryParameter gets a fresh parameter made by the target provider, which
          // qp.CopyTo fills, so the command receives new objects rather than the ones in this
          // collection.
          DbParameter newParam = factoryMethod();
          qp.CopyTo(newParam);
          targetCollection.Add(newParam);
        }
      }
    }

    public void ProvideValues(IQueryParameterValueProvider provider, ProvideValueBehavior behavior)
    {
      if (_innerList != null && _innerList.Count > 0)
      {
        // Reset clears every value before asking the provider and then overwrites; IfNecessary
        // fills only parameters that have no value; any other behavior overwrites whatever the
        // provider supplies without clearing first. An empty collection skips all of this.
        if (behavior == ProvideValueBehavior.Reset)
        {
          ResetValues();
        }
        _query.Parameters_ProvideValues(provider, (behavior != ProvideValueBehavior.IfNecessary));
      }
    }

    public void ResetValues()
    {
      if (_innerList != null)
      {
        for (int i = 0; i < _innerList.Count; i++)
        {
          QueryParameter qp = _innerList[i];
          qp.ResetValue();
        }
      }
    }
  }
}
