/*
 * Maps a context name and an interface name to a class name plus constructor arguments, and
 * creates those classes by reflection. GetBroker finds the context in the static table, then makes
 * or reuses one Broker per context. Each Broker resolves the class name with Type.GetType and
 * passes the remaining entry elements as constructor arguments; CreateInstanceFromCache also keeps
 * one instance per interface name. Factory is a shortcut to the DEFAULT broker.
 */
using System;
using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
  /// <summary>
  /// Gives the broker of a context. The brokers hand out the implementations named in the broker table.
  /// </summary>
  public static class BrokerUtilities
  {
    /// <summary>
    /// Appended to a class name to make it assembly-qualified, so Type.GetType can find the class
    /// outside the calling assembly and mscorlib.
    /// </summary>
    private const string PrivateBase = ", Zentevik.EvvaVex.Private.Base";
    private const string DataObjects = "Zentevik.EvvaVex.Private.Base.DataAccess.DataObject.";
    private const string InformationModels = "Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels.";
    private const string TextStreamer = "Zentevik.EvvaVex.Private.Base.DataAccess.Streamer.DataObjectTextStreamer" + PrivateBase;
    private const string XmlStreamer = "Zentevik.EvvaVex.Private.Base.DataAccess.Streamer.DataObjectXmlStreamer" + PrivateBase;
    /// <summary>
    /// Used by ModelEntry, so every model context creates the same dictionary class and differs
    /// only in its index file argument.
    /// </summary>
    private const string ModelDictionary = InformationModels + "InformationModelDictionary" + PrivateBase;

    /// <summary>
    /// The broker table: per context, per interface name, the class and its constructor arguments.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, object[]>> table =
      new Dictionary<string, Dictionary<string, object[]>>
      {
        { "DEFAULT", new Dictionary<string, object[]>
          {
            { "IDataObject", new object[] { DataObjects + "DataObject" + PrivateBase } },
            { "IHierarchicalDataObject", new object[] { DataObjects + "HierarchicalDataObject" + PrivateBase } },
            { "IPersistentDataObject", new object[] { DataObjects + "PersistentDataObject" + PrivateBase } },
            { "IMultiDataDictionary", new object[] { InformationModels + "MultiDataDictionary" + PrivateBase } },
            { "IDataDictionaryFactory", new object[] { InformationModels + "DataDictionaryFactory" + PrivateBase } },
            { "IConfigurationAccessLayer", new object[] { "Zentevik.EvvaVex.Private.Base.Utilities.Config.ConfigurationAccessLayer" } }
          }
        },
        { "PMS_DICOM", ModelEntry( "InformationModels/Piim/PiimDataDictionaryIndex.apf" ) },
        { "DICOM", ModelEntry( "InformationModels/Dicom/DicomDataDictionaryIndex.apf" ) },
        { "CONFIG", ModelEntry( "InformationModels/Config/ConfigDataDictionaryIndex.apf" ) },
        { "AUDIT", ModelEntry( "InformationModels/Audit/AuditDataDictionaryIndex.apf" ) },
        { "FIELD_SERVICE", ModelEntry( "InformationModels/FieldService/FieldServiceDataDictionaryIndex.apf" ) },
        { "STREAMER", StreamerEntries( TextStreamer ) },
        { "XML_STREAMER", StreamerEntries( XmlStreamer ) }
      };

    /// <summary>
    /// Filled lazily by GetBroker and guarded by locking on itself.
    /// </summary>
    private static readonly Dictionary<string, IBroker> brokers = new Dictionary<string, IBroker>();

    /// <summary>
    /// Gets the broker of a context; null for a null or unknown context.
    /// </summary>
    /// <param name="context">The context, e.g. "DEFAULT", "DICOM", "STREAMER".</param>
    /// <returns>The broker, one per context.</returns>
    public static IBroker GetBroker( string context )
    {
      Dictionary<string, object[]> entries;
      // The table is never written after static initialization, so it is read outside the lock.
      // Lookup is case-sensitive: "dicom" gives null, and no broker is created for it.
      if ( ( context == null ) || !table.TryGetValue( context, out entries ) )
      {
        return null;
      }
      // Without the lock, two threads first asking for the same context could each build a Broker
      // and get different caches.
      lock ( brokers )
      {
        IBroker broker;
        if ( !brokers.TryGetValue( context, out broker ) )
        {
          broker = new Broker( entries );
          brokers[context] = broker;
        }
        return broker;
      }
    }//method GetBroker

    /// <summary>
    /// For "PMS_DICOM" the entry is IGetDataDictionary -&gt; { ModelDictionary,
    /// "InformationModels/Piim/PiimDataDictionaryIndex.apf" }, so the index path becomes the single
    /// constructor argument.
    /// </summary>
    private static Dictionary<string, object[]> ModelEntry( string indexFile )
    {
      return new Dictionary<string, object[]> { { "IGetDataDictionary", new object[] { ModelDictionary, indexFile } } };
    }

    /// <summary>
    /// Each of the four names maps to the same streamer class, with no constructor arguments.
    /// </summary>
    private static Dictionary<string, object[]> StreamerEntries( string streamer )
    {
      Dictionary<string, object[]> entries = new Dictionary<string, object[]>();
      foreach ( string name in new string[] { "IDataObjectInputStream", "IDataObjectInputTextReader", "IDataObjectOutputStream", "IDataObjectOutputTextWriter" } )
      {
        entries[name] = new object[] { streamer };
      }
      return entries;
    }

    /// <summary>
    /// The broker of one context.
    /// </summary>
    private sealed class Broker : IBroker
    {
      /// <summary>
      /// The context's inner dictionary from the table, held by reference.
      /// </summary>
      private readonly Dictionary<string, object[]> entries;
      /// <summary>
      /// One instance per interface name, filled only by CreateInstanceFromCache and guarded by
      /// locking on itself.
      /// </summary>
      private readonly Dictionary<string, object> cache = new Dictionary<string, object>();

      internal Broker( Dictionary<string, object[]> entries )
      {
        this.entries = entries;
      }

      public object CreateInstance( string name )
      {
        object[] entry;
        if ( ( name == null ) || !entries.TryGetValue( name, out entry ) )
        {
          return null;
        }
        // With false, an unresolvable name gives null here instead of an exception, and
        // CreateInstance returns null.
        Type type = Type.GetType( (string)entry[0], false );
        if ( type == null )
        {
          return null;
        }
        // Element 0 is the class name and the rest are constructor arguments. A two-element model
        // entry gives one argument, the index path. A one-element entry gives an empty array, so
        // the parameterless constructor is used.
        object[] args = new object[entry.Length - 1];
        Array.Copy( entry, 1, args, 0, args.Length );
        return Activator.CreateInstance( type, args );
      }

      public object CreateInstanceFromCache( string name )
      {
        lock ( cache )
        {
          object instance;
          // A null name skips the cache and CreateInstance returns null. Null results are not
          // cached, so a failed name is tried again on each call.
          if ( ( name == null ) || !cache.TryGetValue( name, out instance ) )
          {
            instance = CreateInstance( name );
            if ( instance != null )
            {
              cache[name] = instance;
            }
          }
          return instance;
        }
      }
    }//class Broker
  }//class BrokerUtilities

  /// <summary>
  /// Creates the DEFAULT broker's implementations.
  /// </summary>
  public static class Factory
  {
    /// <summary>
    /// Creates a new instance for the interface name; null when the DEFAULT broker has no entry for it.
    /// </summary>
    public static object CreateInstance( string name )
    {
      // "DEFAULT" is in the table, so GetBroker never returns null here. Every call builds a new
      // instance, bypassing the broker's cache.
      return BrokerUtilities.GetBroker( "DEFAULT" ).CreateInstance( name );
    }
  }//class Factory
}//namespace
