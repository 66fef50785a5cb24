/*
 * Holds the definitions of an information model, attribute definitions by tag and object type
 * definitions by name, filled through DataDictionary's internal Add methods. A type definition
 * stores its super type's name and resolves it through its own dictionary each time Super is read.
 * MultiDataDictionary chains a primary dictionary with secondaries: look-ups return the first
 * non-null answer in the order the dictionaries were added. Its listing of all definitions hides a
 * secondary's definition when an earlier dictionary already answers for that tag, unless
 * AlwaysUseSecondary is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels
{
  /// <summary>
  /// The definition of an attribute: tag, name, representations and, for a data object attribute,
  /// the object type of its items (a nested object type).
  /// </summary>
  public sealed class DataAttributeDefinition : IDataAttributeDefinition
  {
    internal DataAttributeDefinition( uint tag, string name, int pmsVR, int dicomVR, string nestedObjectType )
    {
      Tag = tag;
      Name = name;
      Representation = pmsVR;
      DICOMRepresentation = dicomVR;
      NestedObjectType = nestedObjectType;
    }

    public uint Tag { get; private set; }

    public string Name { get; private set; }

    public int Representation { get; private set; }

    public int DICOMRepresentation { get; private set; }

    /// <summary>
    /// Null for an attribute whose items have no fixed object type; DataDictionary.Add records each
    /// non-null value as a nested type.
    /// </summary>
    public string NestedObjectType { get; private set; }
  }//class DataAttributeDefinition

  /// <summary>
  /// The definition of an object type; its super type is looked up by name in its dictionary.
  /// </summary>
  public sealed class DataObjectTypeDefinition : IDataObjectTypeDefinition
  {
    /// <summary>
    /// Kept as a name and resolved on every Super read, so a super type added after this one is
    /// still found, and an undefined name gives null.
    /// </summary>
    private readonly string superName;
    private readonly IDataDictionary dictionary;

    internal DataObjectTypeDefinition( string name, string superName, IDataDictionary dictionary )
    {
      Name = name;
      this.superName = superName;
      this.dictionary = dictionary;
    }

    public string Name { get; private set; }

    public IDataObjectTypeDefinition Super
    {
      get { return ( superName == null ) ? null : dictionary.GetObjectTypeDefinition( superName ); }
    }
  }//class DataObjectTypeDefinition

  /// <summary>
  /// The attribute and object type definitions of one information model.
  /// </summary>
  public class DataDictionary : IDataDictionary, IGetNestedObjectTypeDefinition
  {
    private readonly Dictionary<uint, DataAttributeDefinition> attributeDefinitions = new Dictionary<uint, DataAttributeDefinition>();
    private readonly Dictionary<string, DataObjectTypeDefinition> objectTypeDefinitions = new Dictionary<string, DataObjectTypeDefinition>();
    /// <summary>
    /// Names that appear as the nested object type of some attribute; entries are only ever added,
    /// never removed.
    /// </summary>
    private readonly HashSet<string> nestedObjectTypes = new HashSet<string>();

    /// <summary>
    /// An unknown tag gives null instead of throwing.
    /// </summary>
    public IDataAttributeDefinition this[uint tag]
    {
      get
      {
        DataAttributeDefinition definition;
        attributeDefinitions.TryGetValue( tag, out definition );
        return definition;
      }
    }

    public IDataDictionary AttributeDefinition
    {
      get { return this; }
    }

    public IDataObjectTypeDefinition GetObjectTypeDefinition( string objectType )
    {
      DataObjectTypeDefinition definition = null;
      // A null name gives null, because Dictionary would throw on a null key.
      if ( objectType != null )
      {
        objectTypeDefinitions.TryGetValue( objectType, out definition );
      }
      return definition;
    }

    public bool HasObjectTypeDefinition( string objectType )
    {
      return GetObjectTypeDefinition( objectType ) != null;
    }

    public IList AllAttributeDefinitions
    {
      // A new list on each call, in the Dictionary's enumeration order, which is not tag order.
      get { return new ArrayList( attributeDefinitions.Values ); }
    }

    public bool HasNestedObjectTypeDefinition( string objectType )
    {
      return ( objectType != null ) && nestedObjectTypes.Contains( objectType );
    }

    internal void Add( DataAttributeDefinition definition )
    {
      // A definition for a tag that is already present replaces the earlier one.
      attributeDefinitions[definition.Tag] = definition;
      if ( definition.NestedObjectType != null )
      {
        nestedObjectTypes.Add( definition.NestedObjectType );
      }
    }

    internal void Add( string name, string superName )
    {
      // A repeated name replaces the earlier type definition, and the super name is not checked to
      // exist.
      objectTypeDefinitions[name] = new DataObjectTypeDefinition( name, superName, this );
    }
  }//class DataDictionary

  /// <summary>
  /// A primary dictionary with secondaries: every look-up goes to the primary, then to each secondary
  /// in the order added. AllAttributeDefinitions lists a secondary's definition where no earlier dictionary
  /// defines its tag, or always with AlwaysUseSecondary.
  /// </summary>
  public class MultiDataDictionary : IMultiDataDictionary, IGetNestedObjectTypeDefinition
  {
    /// <summary>
    /// Index 0 is the primary; Find, AllAttributeDefinitions and HasNestedObjectTypeDefinition all
    /// skip null entries.
    /// </summary>
    private readonly List<IDataDictionary> dictionaries = new List<IDataDictionary>();
    private bool alwaysUseSecondary;

    public void Init( IDataDictionary primary )
    {
      // Clearing drops any earlier secondaries, so secondaries have to be added after Init.
      dictionaries.Clear();
      dictionaries.Add( primary );
    }

    public void AddSecondaryDataDictionary( IDataDictionary secondary )
    {
      dictionaries.Add( secondary );
    }

    public bool AlwaysUseSecondary
    {
      // Only AllAttributeDefinitions reads this flag; tag and type look-ups always take the first
      // match.
      set { alwaysUseSecondary = value; }
    }

    public IDataAttributeDefinition this[uint tag]
    {
      // Example: if the primary lacks a tag that a secondary defines, the secondary's definition
      // is returned; if both define it, the primary's is.
      get { return Find( dictionary => dictionary[tag] ); }
    }

    public IDataDictionary AttributeDefinition
    {
      get { return this; }
    }

    public IDataObjectTypeDefinition GetObjectTypeDefinition( string objectType )
    {
      return Find( dictionary => dictionary.GetObjectTypeDefinition( objectType ) );
    }

    public bool HasObjectTypeDefinition( string objectType )
    {
      return GetObjectTypeDefinition( objectType ) != null;
    }

    public IList AllAttributeDefinitions
    {
      get
      {
        ArrayList all = new ArrayList();
        for ( int i = 0; i < dictionaries.Count; i++ )
        {
          if ( dictionaries[i] == null )
          {
            continue;
          }
          foreach ( IDataAttributeDefinition definition in dictionaries[i].AllAttributeDefinitions )
          {
            // without AlwaysUseSecondary a secondary's definition is listed only where its tag resolves to it
            DataAttributeDefinition withTag = definition as DataAttributeDefinition;
            // Example: when the primary and a secondary both define a tag, the secondary's
            // definition fails this[tag] == definition and is left out, unless alwaysUseSecondary
            // is set, in which case both are listed. Definitions of other classes are always
            // listed.
            if ( i == 0 || alwaysUseSecondary || withTag == null || this[withTag.Tag] == definition )
            {
              all.Add( definition );
            }
          }
        }
        return all;
      }
    }

    public bool HasNestedObjectTypeDefinition( string objectType )
    {
      foreach ( IDataDictionary dictionary in dictionaries )
      {
        // Dictionaries without this interface count as having no nested types.
        IGetNestedObjectTypeDefinition nested = dictionary as IGetNestedObjectTypeDefinition;
        if ( ( nested != null ) && nested.HasNestedObjectTypeDefinition( objectType ) )
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the first non-null result in list order, or null if there is none.
    /// </summary>
    private T Find<T>( Func<IDataDictionary, T> lookUp ) where T : class
    {
      foreach ( IDataDictionary dictionary in dictionaries )
      {
        T found = ( dictionary == null ) ? null : lookUp( dictionary );
        if ( found != null )
        {
          return found;
        }
      }
      return null;
    }
  }//class MultiDataDictionary
}//namespace
