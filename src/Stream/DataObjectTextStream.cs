using System;
using System.IO;
using System.Text;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream
{
 /// <summary>
 /// Static helpers that move data objects to and from text through the "STREAMER" broker. Each
 /// reader or writer is asked for fresh, so its settings apply to one call only. A null dictionary
 /// always falls back to Dictionary.CompleteMultiDictionary.
 /// </summary>
 public static class DataObjectTextStream
 {
  /// <summary>
  /// Read a text from the disk file. The input stream contains the data object in text format.
  /// </summary>
  /// <param name="stream">the data object file</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the data object</returns>
  public static IDataObject ReadDataObjectsFromTextStream(System.IO.Stream stream, IDataDictionary dictionary)
  {
   IDataObject dataObject = null;
   // A null stream returns null without touching the broker, so callers must test the result
   // rather than expect an exception.
   if (stream != null)
   {
    // The cast to IDataObjectInputStreamCtl two lines down only works if the broker's
    // "IDataObjectInputStream" entry implements both interfaces. A failure here or in that cast
    // sits outside the try and is not wrapped in FailException.
    IDataObjectInputStream streamIn = (IDataObjectInputStream)StreamerBroker.CreateInstance("IDataObjectInputStream");
    if (dictionary == null)
    {
     dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
    }
    ((IDataObjectInputStreamCtl)streamIn).Dictionary = dictionary;

    // Only failures from the read itself are wrapped, with the original kept as the inner
    // exception.
    try
    {
     dataObject = streamIn.ReadDataObject(stream);
    }
    catch (Exception exception)
    {
     throw new FailException("Can not convert the input Text Stream to DataObject format", exception);
    }
   }
   return dataObject;
  } // ReadDataObjectsFromTextStream

  /// <summary>
  /// Read a text stream. The input stream contains the data object in text format.
  /// </summary>
  /// <param name="stream">the data object input stream</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the data object</returns>
  public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextStream(System.IO.Stream stream, IDataDictionary dictionary)
  {
   IHierarchicalDataObject dataObject = null;
   if (stream != null)
   {
    IDataObjectInputStream streamIn = (IDataObjectInputStream)StreamerBroker.CreateInstance("IDataObjectInputStream");
    if (dictionary == null)
    {
     dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
    }
    ((IDataObjectInputStreamCtl)streamIn).Dictionary = dictionary;

    try
    {
     dataObject = streamIn.ReadHierarchicalDataObject(stream);
    }
    catch (Exception exception)
    {
     throw new FailException("Can not convert the input Text Stream to Hierarchical DataObject format", exception);
    }
   }
   return dataObject;
  } // ReadHierarchicalDataObjectFromTextStream

  /// <summary>
  /// Same contract as the other stream readers. It returns null for a null stream, wraps read
  /// errors in FailException and defaults a null dictionary.
  /// </summary>
  public static IPersistentDataObject ReadPersistentDataObjectFromTextStream(System.IO.Stream stream, IDataDictionary dictionary)
  {
   IPersistentDataObject dataObject = null;
   if (stream != null)
   {
    IDataObjectInputStream streamIn = (IDataObjectInputStream)StreamerBroker.CreateInstance("IDataObjectInputStream");
    if (dictionary == null)
    {
     dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
    }
    ((IDataObjectInputStreamCtl)streamIn).Dictionary = dictionary;

    try
    {
     dataObject = streamIn.ReadPersistentDataObject(stream);
    }
    catch (Exception exception)
    {
     throw new FailException("Can not convert the input Text Stream to Persistent DataObject format", exception);
    }
   }
   return dataObject;
  } // ReadPersistentDataObjectFromTextStream

  /// <summary>
  /// Read a text string. The input string contains the data object in text format.
  /// </summary>
  /// <param name="textString">the data object text string</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the data object</returns>
  public static IDataObject ReadDataObjectFromTextString(string textString, IDataDictionary dictionary, bool skipBulk)
  {
   IDataObject dataObject = null;
   if (textString != null)
   {
    // The reader's bulk setting is the inverse of skipBulk and must be set before reading starts.
    IDataObjectInputTextReader streamIn = (IDataObjectInputTextReader)StreamerBroker.CreateInstance("IDataObjectInputTextReader");
    ((IStreamSettings)streamIn).IsStreamingIBulkData = !skipBulk;
    if (dictionary == null)
    {
     dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
    }
    ((IDataObjectInputStreamCtl)streamIn).Dictionary = dictionary;

    // The StringReader is disposed even when the read fails and FailException propagates.
    using (TextReader reader = new StringReader(textString))
    {
     try
     {
      dataObject = streamIn.ReadDataObject(reader);
     }
     catch (Exception exception)
     {
      throw new FailException("Can not convert the input Text string to DataObject format", exception);
     }
    }
   }
   return dataObject;
  } // ReadDataObjectFromTextString

  /// <summary>
  /// Read a text string. The input string contains the data object in text format.
  /// </summary>
  /// <param name="textString">the data object text string</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the data object</returns>
  public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextString(string textString, IDataDictionary dictionary)
  {
   IHierarchicalDataObject dataObject = null;
   if (textString != null)
   {
    using (TextReader reader = new StringReader(textString))
    {
     try
     {
      // The helper does no wrapping of its own. This try therefore also turns broker and cast
      // failures into FailException, unlike the stream readers above.
      dataObject = ReadHierarchicalDataObjectFromTextReader(reader, dictionary);
     }
     catch (Exception exception)
     {
      throw new FailException("Can not convert the input Text string to Hierarchical DataObject format", exception);
     }
    }
   }
   return dataObject;
  } // ReadHierarchicalDataObjectFromTextString

  /// <summary>
  /// Write the data object to a text file.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <param name="stream">a file stream</param>
  /// <param name="stylesheet">stylesheet</param>
  public static void WritePersistentDataObjectToTextFile(IPersistentDataObject dataObject, IDataDictionary dictionary, System.IO.Stream stream, string stylesheet)
  {
   try
   {
    // The streamer is built inside the outer try, so broker or cast failures surface as
    // FailException too. With a null stream it is still created, nothing is written and no error
    // is raised.
    IDataObjectOutputStream streamOut = GetTextOutputStreamer(dictionary);
    if (stream != null)
    {
     try
     {
      streamOut.WritePersistentDataObject(stream, dataObject);
     }
     finally
     {
      // The caller's stream is flushed and closed whether or not the write succeeded, so it cannot
      // be used afterwards.
      stream.Flush();
      stream.Close();
     }
    }
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text File", exception);
   }
  } // WritePersistentDataObjectToTextFile

  /// <summary>
  /// Write the data object to a text file.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <param name="stream">a file stream</param>
  /// <param name="stylesheet">stylesheet</param>
  public static void WriteHierarchicalDataObjectToTextFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, System.IO.Stream stream, string stylesheet)
  {
   try
   {
    IDataObjectOutputStream streamOut = GetTextOutputStreamer(dictionary);
    if (stream != null)
    {
     try
     {
      streamOut.WriteDataObject(stream, dataObject);
     }
     finally
     {
      stream.Flush();
      stream.Close();
     }
    }
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text File", exception);
   }
  } // WriteHierarchicalDataObjectToTextFile

  /// <summary>
  /// Write the data object to a text file.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <param name="stream">a file stream</param>
  /// <param name="stylesheet">stylesheet</param>
  public static void WriteDataObjectToTextFile(IDataObject dataObject, IDataDictionary dictionary, System.IO.Stream stream, string stylesheet)
  {
   try
   {
    IDataObjectOutputStream streamOut = GetTextOutputStreamer(dictionary);
    if (stream != null)
    {
     try
     {
      streamOut.WriteDataObject(stream, dataObject);
     }
     finally
     {
      stream.Flush();
      stream.Close();
     }
    }
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text File", exception);
   }
  } // WriteDataObjectToTextFile

  /// <summary>
  /// Write the data object into one text string.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the text string</returns>
  public static string WriteDataObjectToTextString(IDataObject dataObject, IDataDictionary dictionary)
  {
   try
   {
    IDataObjectOutputTextWriter streamOut = GetTextOutputWriter(dictionary);
    // 2048 is only the starting capacity; the builder grows as the writer appends.
    StringBuilder buffer = new StringBuilder(2048);
    using (TextWriter writer = new StringWriter(buffer))
    {
     streamOut.WriteDataObject(writer, dataObject);
    }

    // Read only after the using block has disposed the writer, which leaves the builder's contents
    // in place.
    return buffer.ToString();
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text String", exception);
   }
  } // WriteDataObjectToTextString

  /// <summary>
  /// Write the data object into one text string.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the text string</returns>
  public static string WriteHierarchicalDataObjectToTextString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
  {
   try
   {
    IDataObjectOutputTextWriter streamOut = GetTextOutputWriter(dictionary);
    StringBuilder buffer = new StringBuilder(2048);
    using (TextWriter writer = new StringWriter(buffer))
    {
     streamOut.WriteHierarchicalDataObject(writer, dataObject);
    }

    return buffer.ToString();
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text String", exception);
   }
  } // WriteHierarchicalDataObjectToTextString

  /// <summary>
  /// Write the persistent data object into one text string.
  /// </summary>
  /// <param name="dataObject">a data object</param>
  /// <param name="dictionary">a data dictionary</param>
  /// <returns>the text string</returns>
  public static string WritePersistentDataObjectToTextString(IPersistentDataObject dataObject, IDataDictionary dictionary)
  {
   try
   {
    IDataObjectOutputTextWriter streamOut = GetTextOutputWriter(dictionary);
    StringBuilder buffer = new StringBuilder(2048);
    using (TextWriter writer = new StringWriter(buffer))
    {
     streamOut.WritePersistentDataObject(writer, dataObject);
    }

    return buffer.ToString();
   }
   catch (Exception exception)
   {
    throw new FailException("Can not write the input dataObject to the Text String", exception);
   }
  } // WritePersistentDataObjectToTextString

  /// <summary>
  /// The broker is loaded on first use and kept in the static field. If GetBroker returns null, the
  /// next call tries again.
  /// </summary>
  public static IBroker StreamerBroker
  {
   get
   {
    if (broker == null)
    {
     // load the broker
     broker = BrokerUtilities.GetBroker("STREAMER");
    }
    return broker;
   } // get
  } // StreamerBroker

  /// <summary>
  /// Shared text output settings: hex for bulk data, attribute names and representation written.
  /// WriteBulkValues(false) is passed to the package-level control. GetTextOutputWriter repeats
  /// these settings, and the two must stay in step so files and strings come out alike.
  /// </summary>
  public static IDataObjectOutputStream GetTextOutputStreamer(IDataDictionary dictionary)
  {
   IDataDictionary dictionaryNotNull = (dictionary == null) ? Dictionary.Dictionary.CompleteMultiDictionary : dictionary;

   IDataObjectOutputStream streamer = (IDataObjectOutputStream)StreamerBroker.CreateInstance("IDataObjectOutputStream");

   IDataObjectOutputStreamCtl streamerCtl = (IDataObjectOutputStreamCtl)streamer;
   streamerCtl.Dictionary = dictionaryNotNull;
   streamerCtl.IsUsingHexForBulk = true;
   streamerCtl.IsWritingAttributeNames = true;
   ((IDataObjectOutputStreamSettings)streamer).IsWritingRepresentation = true;
   ((IPkgDataObjectOutputStreamCtl)streamerCtl).WriteBulkValues(false);

   return streamer;
  } // GetTextOutputStreamer

  //
  // Private Methods
  //
  private static IDataObjectOutputTextWriter GetTextOutputWriter(IDataDictionary dictionary)
  {
   // Keep these settings identical to GetTextOutputStreamer.
   IDataDictionary dictionaryNotNull = (dictionary == null) ? Dictionary.Dictionary.CompleteMultiDictionary : dictionary;

   IDataObjectOutputTextWriter streamer = (IDataObjectOutputTextWriter)StreamerBroker.CreateInstance("IDataObjectOutputTextWriter");

   IDataObjectOutputStreamCtl streamerCtl = (IDataObjectOutputStreamCtl)streamer;
   streamerCtl.Dictionary = dictionaryNotNull;
   streamerCtl.IsUsingHexForBulk = true;
   streamerCtl.IsWritingAttributeNames = true;
   ((IDataObjectOutputStreamSettings)streamer).IsWritingRepresentation = true;
   ((IPkgDataObjectOutputStreamCtl)streamerCtl).WriteBulkValues(false);

   return streamer;
  } // GetTextOutputWriter

  /// <summary>
  /// Exceptions propagate unwrapped; the public caller wraps them in FailException.
  /// </summary>
  private static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextReader(TextReader reader, IDataDictionary dictionary)
  {
   IHierarchicalDataObject dataObject = null;
   if (reader != null)
   {
    IDataObjectInputTextReader streamIn = (IDataObjectInputTextReader)StreamerBroker.CreateInstance("IDataObjectInputTextReader");
    if (dictionary == null)
    {
     dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
    }
    ((IDataObjectInputStreamCtl)streamIn).Dictionary = dictionary;

    dataObject = streamIn.ReadHierarchicalDataObject(reader);
   }
   return dataObject;
  } // ReadHierarchicalDataObjectFromTextReader

  #region Variables
  /// <summary>
  /// Text broker only; the XML helpers keep their own separate field.
  /// </summary>
  private static IBroker broker;
  #endregion
 } // DataObjectTextStream
} // namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream
