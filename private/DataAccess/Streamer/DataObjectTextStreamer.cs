/*
 * Writes a data object as lines of words and reads those lines back. WriteDataObject writes a
 * header line, then one line per attribute built from Describe's record, then an "End" line. It
 * recurses into nested objects right after the line that counts them. ReadObject mirrors this: it
 * reads the header, then attribute lines until "End", calling itself once for each counted nested
 * object, so the line order alone carries the nesting. Words splits a line while keeping quoted
 * strings whole, and Quote and Unquote escape those strings and restore them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.Streamer
{
  /// <summary>
  /// Streams data objects as text, one attribute a line:
  /// <code>
  /// DataObject "Type" "ROID"
  /// 0x00100010 PatientName IString PN = "Doe^John"
  /// 0x00280030 PixelSpacing IDoubleArray DS = 0.25 0.5
  /// 0x00081140 ReferencedImageSequence IDataObjectArray SQ = 1
  /// DataObject "ReferencedImageItem"
  /// ...
  /// End
  /// 0x00100020 PatientID IString LO ~
  /// End
  /// </code>
  /// A line holds the tag, the name (IsWritingAttributeNames, when the dictionary knows it) and the PMS and DICOM
  /// representations (IsWritingRepresentation); then "~" for no value, or "=" and the values: strings quoted
  /// (\" \\ \n \r escaped, null unquoted), for data object attributes the number of nested objects, which follow.
  /// </summary>
  public class DataObjectTextStreamer : DataObjectStreamer
  {
    public override void WriteDataObject( TextWriter writer, IDataObject dataObject )
    {
      IPersistentDataObject persistent = dataObject as IPersistentDataObject;
      // A null type is written as a bare null, which Unquote reads back as null.
      writer.Write( "DataObject " + Quote( dataObject.Type ) );
      // The ROID follows only for a persistent object that has one, so the header has two or three
      // words.
      writer.WriteLine( ( ( persistent == null ) || ( persistent.ROID == null ) ) ? "" : " " + Quote( persistent.ROID ) );
      foreach ( uint tag in dataObject.AttributeTags )
      {
        AttributeRecord record = Describe( dataObject, tag );
        StringBuilder line = new StringBuilder();
        // The tag is written when asked for, and also when no name is available, so every line
        // starts with an identifier the reader can resolve.
        if ( isWritingTagNumber || ( record.Name == null ) )
        {
          line.Append( TagWord( tag ) ).Append( ' ' );
        }
        if ( record.Name != null )
        {
          line.Append( record.Name ).Append( ' ' );
        }
        if ( isWritingRepresentation )
        {
          line.Append( PmsName( record.PmsVR ) ).Append( ' ' ).Append( DicomName( record.DicomVR ) ).Append( ' ' );
        }
        if ( record.Nested != null )
        {
          // Data object attributes write the count, and the nested objects follow at once, each
          // with its own header and End; the reader takes exactly that many.
          writer.WriteLine( line.Append( "= " ).Append( record.Nested.Length ) );
          foreach ( IDataObject nested in record.Nested )
          {
            WriteDataObject( writer, nested );
          }
        }
        else if ( record.Words != null )
        {
          line.Append( '=' );
          foreach ( string word in record.Words )
          {
            // Only string representations are quoted; numbers and hexadecimal bulk words are bare.
            line.Append( ' ' ).Append( IsText( record.PmsVR ) ? Quote( word ) : word );
          }
          writer.WriteLine( line );
        }
        else
        {
          // "~" marks no value, unlike "=" with no words after it, which reads back as an empty
          // list of values.
          writer.WriteLine( line.Append( '~' ) );
        }
      }
      writer.WriteLine( "End" );
    }//method WriteDataObject

    protected override IDataObject Read( TextReader reader, DataObject.DataObject root, Func<DataObject.DataObject> createNested )
    {
      return ReadObject( reader, root, createNested );
    }

    private IDataObject ReadObject( TextReader reader, DataObject.DataObject dataObject, Func<DataObject.DataObject> createNested )
    {
      // Blank lines are skipped. The header must be DataObject, the quoted type and an optional
      // quoted ROID.
      List<string> header = Words( NextLine( reader ) );
      if ( ( header.Count < 2 ) || ( header.Count > 3 ) || ( header[0] != "DataObject" ) )
      {
        throw new FailException( "Expected: DataObject \"Type\" [\"ROID\"]" );
      }
      dataObject = Init( dataObject, createNested, Unquote( header[1] ), ( header.Count > 2 ) ? Unquote( header[2] ) : null );
      // Each nested ReadObject consumes its own End, so this loop stops at the End of this object.
      for ( string line = NextLine( reader ); line.Trim() != "End"; line = NextLine( reader ) )
      {
        List<string> words = Words( line );
        // The separator is the later of the first "=" and the first "~", since IndexOf gives -1
        // for a missing one. Quoted strings keep their quotes here, so a string value "=" is not
        // mistaken for it.
        int separator = Math.Max( words.IndexOf( "=" ), words.IndexOf( "~" ) );
        // One to four words must stand before the separator: the tag or the name or both, and
        // optionally the two representations.
        if ( separator < 1 || separator > 4 )
        {
          throw new FailException( "Malformed attribute line: " + line );
        }
        bool hasTag = words[0].StartsWith( "0x", StringComparison.Ordinal );
        uint tag = hasTag ? DataDictionaryFactory.ParseTag( words[0] ) : TagOf( words[0] );
        // With a tag, an odd separator index means no name, so representations start at 1, and an
        // even index means a name, so they start at 2. Example: "0x00100010 PatientName IString PN
        // =" has the separator at 4, so they start at 2, and 4 - 2 = 2 means both are present.
        // "0x00100010 PatientName ~" has it at 2, and 2 - 2 = 0 means none are present.
        int representationAt = hasTag ? ( separator % 2 == 1 ? 1 : 2 ) : 1;
        bool hasRepresentation = separator - representationAt == 2;
        int pmsVR, dicomVR;
        GetRepresentations( tag, hasRepresentation ? words[representationAt] : null, hasRepresentation ? words[representationAt + 1] : null, out pmsVR, out dicomVR );
        List<string> values = null;
        if ( words[separator] == "=" )
        {
          // Words after "=" are unquoted, and a bare null becomes a null value.
          values = words.GetRange( separator + 1, words.Count - separator - 1 ).ConvertAll( Unquote );
        }
        if ( IsDataObject( pmsVR ) && ( values != null ) )
        {
          // The first value is the count of nested objects that follow, so "= 2" reads two
          // DataObject blocks. Passing null lets Init pick each object's class from createNested
          // or its ROID.
          IDataObject[] nested = new IDataObject[Int32.Parse( values[0], CultureInfo.InvariantCulture )];
          for ( int i = 0; i < nested.Length; i++ )
          {
            nested[i] = ReadObject( reader, null, createNested );
          }
          dataObject.SetDataObject( tag, pmsVR, dicomVR, nested );
        }
        else
        {
          // After "~", values is null, so this stores no value; this holds for data object
          // attributes too.
          SetValues( dataObject, tag, pmsVR, dicomVR, values );
        }
      }
      return dataObject;
    }//method ReadObject

    private static string NextLine( TextReader reader )
    {
      string line;
      do
      {
        line = reader.ReadLine();
        // Running out of input before an End fails, so truncated text never yields a partial
        // object.
        if ( line == null )
        {
          throw new FailException( "Unexpected end of the data object text" );
        }
      } while ( line.Trim().Length == 0 );
      return line;
    }

    /// <summary>
    /// Splits a line into words; a quoted word keeps its quotes and escapes.
    /// </summary>
    private static List<string> Words( string line )
    {
      List<string> words = new List<string>();
      for ( int i = 0; i < line.Length; i++ )
      {
        if ( Char.IsWhiteSpace( line[i] ) )
        {
          continue;
        }
        int start = i;
        if ( line[i] == '"' )
        {
          // A quoted word runs to the first quote that no backslash escapes. Example: "a\"b" x
          // gives two words, the first kept as "a\"b" with its escape.
          for ( i++; ( i < line.Length ) && ( line[i] != '"' ); i++ )
          {
            // A backslash skips the character after it, so an escaped quote does not end the word.
            i += ( line[i] == '\\' ) ? 1 : 0;
          }
          if ( i >= line.Length )
          {
            throw new FailException( "Unterminated string: " + line );
          }
        }
        else
        {
          // A bare word runs up to the next white space.
          while ( ( i + 1 < line.Length ) && !Char.IsWhiteSpace( line[i + 1] ) )
          {
            i++;
          }
        }
        words.Add( line.Substring( start, i - start + 1 ) );
      }
      return words;
    }//method Words

    private static string Quote( string text )
    {
      if ( text == null )
      {
        return "null";
      }
      // Backslashes are doubled first, so the backslashes then added before quotes and line breaks
      // are not doubled again; C:\a"b becomes "C:\\a\"b".
      return "\"" + text.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" ) + "\"";
    }

    private static string Unquote( string word )
    {
      if ( !word.StartsWith( "\"", StringComparison.Ordinal ) )
      {
        // A bare null is a null string, whereas a quoted "null" stays the text null.
        return ( word == "null" ) ? null : word;
      }
      StringBuilder text = new StringBuilder();
      // Words has ensured that the last character is the closing quote, so the loop stops before
      // it.
      for ( int i = 1; i < word.Length - 1; i++ )
      {
        char c = word[i];
        if ( c == '\\' )
        {
          c = word[++i];
          // \n and \r are restored as line breaks, and any other escaped character, such as \\ or
          // \", stands for itself.
          c = ( c == 'n' ) ? '\n' : ( c == 'r' ) ? '\r' : c;
        }
        text.Append( c );
      }
      return text.ToString();
    }
  }//class DataObjectTextStreamer
}//namespace
