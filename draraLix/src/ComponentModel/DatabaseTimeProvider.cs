/*
 * Supplies the current time from a database server instead of the local clock.
 * DatabaseTimeProvider forwards every read to an implementation that DatabaseTimeProviderFactory
 * picks once, at construction, from the database type. Each read of UtcNow or Now runs a scalar
 * query through DatabaseSetup.ExecuteScalar and turns the returned DateTime into a DateTimeOffset.
 * The fallback setting decides whether a failed query throws, or is logged and answered from
 * DefaultTimeProvider.
 */
using System;
using draraLix;
using draraLix.Data.Common;

namespace draraLix.ComponentModel
{
  public class DatabaseTimeProvider : TimeProvider
  {
    TimeProvider _concreteProvider;

    public DatabaseTimeProvider(DatabaseSetup database, DatabaseTimeProviderFallback fallback)
    {
      // The implementation is chosen once, here, so an unsupported database type fails in the
      // constructor with NotSupportedException rather than on the first time read.
      _concreteProvider = DatabaseTimeProviderFactory.CreateTimeProvider(database, fallback);
    }

    public override DateTimeOffset UtcNow
    {
      get { return _concreteProvider.UtcNow; }
    }

    public override DateTimeOffset Now
    {
      get { return _concreteProvider.Now; }
    }

  }

  static class DatabaseTimeProviderFactory
  {
    internal static TimeProvider CreateTimeProvider(DatabaseSetup database, DatabaseTimeProviderFallback fallback)
    {
      var databaseType = database.DatabaseType;
      switch (databaseType)
      {
        // MS SQL is the only case; every other DatabaseType falls through to the throw below.
        case DatabaseType.MsSql:
          return new MsSqlTimeProvider(database, fallback);
      }
      throw new NotSupportedException(Data.Resources.Messages.DatabaseTimeProviderFactory_DatabaseTypeNotSupported);
    }
  }

  abstract class DatabaseTimeProviderImpl : TimeProvider
  {
    DatabaseSetup _database;
    DatabaseTimeProviderFallback _fallback;

    protected abstract string UtcQuery { get; }
    protected abstract string LocalQuery { get; }
    
    DateTimeOffset Query(string query, DateTimeKind kind)
    {
      // With RaiseException, query and conversion errors reach the caller; any other fallback
      // value takes the logging path below.
      if (_fallback == DatabaseTimeProviderFallback.RaiseException)
      {
        object value = _database.ExecuteScalar(query, false);
        return Convert(value, kind);
      }
      else
      {
        try
        {
          object value = _database.ExecuteScalar(query, false);
          return Convert(value, kind);
        }
        catch (Exception ex)
        {
          // The catch also covers the ArgumentException from Convert, so a result that is not a
          // DateTime is logged and replaced by the machine clock as well.
          log4net.ILog log = log4net.LogManager.GetLogger(this.GetType());
          log.Error(Data.Resources.Messages.DatabaseTimeProvider_QueryFailed, ex);
          DefaultTimeProvider fallbackProvider = new DefaultTimeProvider();
          return kind == DateTimeKind.Utc ? fallbackProvider.UtcNow : fallbackProvider.Now;
        }
      }
    }

    protected virtual DateTimeOffset Convert(object o, DateTimeKind kind)
    {
      if (o is DateTime)
      {
        DateTime time = (DateTime)o;
        // An Unspecified value gets the kind of the query that produced it, so the DateTimeOffset
        // constructor uses offset zero for the UTC query and the local offset of this process for
        // the local one.
        if (time.Kind == DateTimeKind.Unspecified)
        {
          time = DateTime.SpecifyKind(time, kind);
        }
        return new DateTimeOffset(time);
      }
      throw new ArgumentException(Data.Resources.Messages.DatabaseTimeProvider_CannotConvertTime);
    }

    public DatabaseTimeProviderImpl(DatabaseSetup database, DatabaseTimeProviderFallback fallback)
    {
      _database = database;
      _fallback = fallback;
    }

    public override DateTimeOffset UtcNow
    {
      get
      {
        // Without a UTC query the local time is read and converted, and Now does the reverse, so a
        // subclass can supply just one of the two queries.
        if (String.IsNullOrEmpty(UtcQuery))
        {
          return Now.ToUniversalTime();
        }
        return Query(UtcQuery, DateTimeKind.Utc);
      }
    }

    public override DateTimeOffset Now
    {
      get
      {
        if (String.IsNullOrEmpty(LocalQuery))
        {
          return UtcNow.ToLocalTime();
        }
        return Query(LocalQuery, DateTimeKind.Local);
      }
    }
  }

  class MsSqlTimeProvider : DatabaseTimeProviderImpl
  {
    internal MsSqlTimeProvider(DatabaseSetup database, DatabaseTimeProviderFallback fallback)
      : base(database, fallback)
    {
    }

    protected override string UtcQuery
    {
      get { return "SELECT GETUTCDATE()"; }
    }

    protected override string LocalQuery
    {
      get { return "SELECT GETDATE()"; }
    }
  }
}
