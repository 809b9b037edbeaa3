using System.Collections.Generic;

namespace draraLix.Data.Common
{
  /// <summary>
  /// Provides a mechanism to resolve a name to a <b>DatabaseSetup</b> using
  /// a dictionary.
  /// </summary>
  public struct DictionaryDatabaseSetupResolver : IDatabaseSetupResolver
  {
    /// <summary>
    /// Keys are compared with whatever comparer the supplied dictionary uses.
    /// </summary>
    IDictionary<string, DatabaseSetup> _dictionary;

    public DictionaryDatabaseSetupResolver(IDictionary<string, DatabaseSetup> dictionary)
    {
      _dictionary = dictionary;
    }

    public DatabaseSetup ResolveDatabaseSetup(string database)
    {
      DatabaseSetup setup;
      // An unknown name leaves setup null; the caller treats null as "not resolved".
      _dictionary.TryGetValue(database, out setup);
      return setup;
    }
  }
}
