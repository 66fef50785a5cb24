using System;
using System.IO;
using System.Text;

using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream
{
	using Stream = System.IO.Stream;

	// The following routine reads a DataObject from an input XML Byte Array. This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
	
	public static class DataObjectXMLStream
	{
		#region "private member variables"

        /// <summary>
        /// Cached "XML_STREAMER" broker, set lazily by XmlStreamerBroker. It is separate from the
        /// text streamer's broker.
        /// </summary>
        static IBroker broker = null;
		#endregion


        #region "Public Routines"

		/// <summary>
		/// This converts the input XML stream into a Main DataObject instance
		/// </summary>
		/// <remarks> 
		/// This routine reads a DataObject from an input XML Byte Array. 
		/// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
		/// </remarks>
		/// <param name="stream"> The XML stream to be read </param>
		/// <param name="dictionary"> Dictionary to be chosen (or null) </param>
		/// <returns> Returns a generated DataObject instance</returns>
        public static IDataObject ReadDataObjectsFromXMLStream(Stream stream, IDataDictionary dictionary)
		{
			// initialize temporary instances
			IDataObject dataObject = null;
			// A null stream returns null; no broker lookup or dictionary default happens.
			if (stream != null)
			{
                // The broker and the cast to IDataObjectInputStreamCtl run outside the try, so
                // their failures are not wrapped in FailException.
                IDataObjectInputStream inputStreamer = (IDataObjectInputStream)XmlStreamerBroker.CreateInstance("IDataObjectInputStream");
				// initialize tvariables for dictionary
				if (dictionary == null)
				{
					// The fallback dictionary must be in place before it is handed to the streamer
					// below.
					dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
				}

                // Set the settings  for the input streamer
                ((IDataObjectInputStreamCtl)inputStreamer).Dictionary = dictionary;

				// Only the read is wrapped; the original error is kept as the inner exception.
				try
				{
					// Get the DataObject from XMLInputStream
					dataObject = inputStreamer.ReadDataObject(stream);
				}
				catch (Exception ex)
				{
					// Raise a fail exception on an error
					throw new FailException("Can not convert the input XML Stream to DataObject format", ex);
				}
			}
			return dataObject;
		}
		/// <summary>
		/// This converts the input XML stream into a Main DataObject instance
		/// </summary>
		/// <remarks> 
		/// This routine reads a DataObject from an input XML Byte Array. 
		/// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
		/// </remarks>
		/// <param name="stream"> The XML stream to be read </param>
		/// <param name="dictionary"> Dictionary to be chosen (or null) </param>
		/// <returns> Returns a generated DataObject instance</returns>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLStream(Stream stream, IDataDictionary dictionary)
		{
			// initialize temporary instances
			IHierarchicalDataObject dataObject = null;
			// A null stream returns null without any broker lookup.
			if (stream != null)
			{
                IDataObjectInputStream inputStreamer = (IDataObjectInputStream)XmlStreamerBroker.CreateInstance("IDataObjectInputStream");
				// initialize tvariables for dictionary
				if (dictionary == null)
				{
					dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
				}
                
                // Set the settings for the input streamer
                ((IDataObjectInputStreamCtl)inputStreamer).Dictionary = dictionary;

				try
				{
					// Get the DataObject from XMLInputStream
					dataObject = inputStreamer.ReadHierarchicalDataObject(stream);
				}
				catch (Exception ex)
				{
					// Raise a fail exception on an error
					throw new FailException("Can not convert the input XML Stream to Hierarchical DataObject format", ex);
				}
			}
			return dataObject;
		}
		/// <summary>
		/// This converts the input XML stream into a Main DataObject instance
		/// </summary>
		/// <remarks> 
		/// This routine reads a DataObject from an input XML Byte Array. 
		/// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
		/// </remarks>
		/// <param name="stream"> The XML stream to be read </param>
		/// <param name="dictionary"> Dictionary to be chosen (or null) </param>
		/// <returns> Returns a generated DataObject instance</returns>
        public static IPersistentDataObject ReadPersistentDataObjectFromXMLStream(Stream stream, IDataDictionary dictionary)
		{
			// initialize temporary instances
			IPersistentDataObject dataObject = null;
			// A null stream returns null without any broker lookup.
			if (stream != null)
			{
                IDataObjectInputStream inputStreamer = (IDataObjectInputStream)XmlStreamerBroker.CreateInstance("IDataObjectInputStream");
				// initialize tvariables for dictionary
				if (dictionary == null)
				{
					dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
				}
				
                // Set the settings  for the input streamer
				 ((IDataObjectInputStreamCtl)inputStreamer).Dictionary = dictionary;

				try
				{
					// Get the DataObject from XMLInputStream
					dataObject = inputStreamer.ReadPersistentDataObject(stream);
				}
				catch (Exception ex)
				{
					// Raise a fail exception on an error
					throw new FailException("Can not convert the input XML Stream to Persistent DataObject format", ex);
				}
			}
			return dataObject;
		}
        /// <summary>
        /// This converts the input XML string into a Main DataObject instance
        /// </summary>
        /// <remarks> 
        /// This routine reads a DataObject from an input XML String. 
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
        /// </remarks>
        /// <param name="xmlString"> The XML string to be read </param>
        /// <param name="dictionary"> Dictionary to be chosen (or null) </param>
        /// <returns> Returns a generated DataObject instance</returns>
        public static IDataObject ReadDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            //initialize temporary instances
            IDataObject dataObject = null;
            // A null string returns null. An empty string still goes to the reader, whose own
            // handling decides the outcome.
            if (xmlString != null)
            {
                // This reader is created before the using block, so a broker or cast failure here
                // leaves no StringReader to dispose.
                IDataObjectInputTextReader textReader = (IDataObjectInputTextReader) XmlStreamerBroker.CreateInstance("IDataObjectInputTextReader");
                if (dictionary == null)
                {
                    dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
                }
                //Initialize tvariables for dictionary
                ((IDataObjectInputStreamCtl)textReader).Dictionary = dictionary;
                // Enclose in using TextReader to ensure that it will be disposed.
                using (TextReader tr = new StringReader(xmlString))
                {
                    try
                    {
                        //Get the DataObject from XMLInputStream
                        dataObject = textReader.ReadDataObject(tr);
                    }
                    catch (Exception ex)
                    {
                        // Raise a fail exception on an error
                        throw new FailException("Can not convert the input XML string to DataObject format", ex);
                    }
                }
            }
            return dataObject;
        }
        /// <summary>
        /// This converts the input XML string into a IHierarchicalDataObject instance
        /// </summary>
        /// <remarks> 
        /// This routine reads a DataObject from an input XML String. 
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.
        /// </remarks>
        /// <param name="xmlString"> The XML string to be read </param>
        /// <param name="dictionary"> Dictionary to be chosen (or null) </param>
        /// <returns> Returns a generated DataObject instance</returns>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            // initialize temporary instances
            IHierarchicalDataObject dataObject = null;
            if (xmlString != null)
            {
                // Enclose in using TextReader to ensure that it will be disposed.
                using (TextReader tr = new StringReader(xmlString))
                {
                    // Here the reader is created inside the using block. A broker or cast failure
                    // still disposes the StringReader, but it sits outside the try and is not
                    // wrapped.
                    IDataObjectInputTextReader textReader = (IDataObjectInputTextReader) XmlStreamerBroker.CreateInstance("IDataObjectInputTextReader");
                    // initialize tvariables for dictionary
                    if (dictionary == null)
                    {
                        dictionary = Dictionary.Dictionary.CompleteMultiDictionary;
                    }
                    //Initialize tvariables for dictionary
                    ((IDataObjectInputStreamCtl)textReader).Dictionary = dictionary;
                    try
                    {
                        // Get the DataObject from XMLInputStream
                        dataObject = textReader.ReadHierarchicalDataObject(tr);
                    }
                    catch (Exception ex)
                    {
                        // Raise a fail exception on an error
                        throw new FailException("Can not convert the input XML string to Hierarchical DataObject format", ex);
                    }
                }
            }
            return dataObject;
        }
        /// <summary>
        /// This method writes the persistent dataObject passed to the XML file
        /// </summary>
        /// <remarks> This routine writes the persistent dataObject passed to the XML file.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> Persistent DataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>
        /// <param name="stream"> File Stream to write data into</param>
        /// <param name="stylesheet"> Stylesheet if any to be applied</param>
        public static void WritePersistentDataObjectToXMLFile(IPersistentDataObject dataObject, IDataDictionary dictionary, Stream stream, string stylesheet)
        {
            // The outer try wraps streamer creation, the write and the flush and close, so every
            // failure surfaces as FailException.
            try
            {
                // Declare and Initialize the output streamer
                IDataObjectOutputStream streamer = GetXMLOutputStreamer(dictionary, stylesheet);
                // With a null stream the streamer is still built, nothing is written and no error
                // is raised.
                if (stream != null)
                {
                    try
                    {
                        // Write the DataObject to XMLFile
                        streamer.WritePersistentDataObject(stream, dataObject);
                    }
                    finally
                    {
                        // The caller's stream is flushed and closed even when the write fails, so
                        // it cannot be reused afterwards.
                        stream.Flush();
                        stream.Close();
                    }
                }
				
            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML File", ex);
            }
        }
        /// <summary>
        /// This method writes the Hierarchical dataObject passed to the XML file
        /// </summary>
        /// <remarks> This routine writes the Hierarchical dataObject passed to the XML file.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> Hierarchical DataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>
        /// <param name="stream"> File Stream to write data into</param>
        /// <param name="stylesheet"> Stylesheet if any to be applied</param>
        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, Stream stream, string stylesheet)
        {
            try
            {
                // Declare and Initialize the output streamer
                IDataObjectOutputStream streamer = GetXMLOutputStreamer(dictionary, stylesheet);
                if (stream != null)
                {
                    try
                    {
                        // Write the DataObject to XMLFile
                        streamer.WriteDataObject(stream, dataObject);
                    }
                    finally
                    {
                        // The caller's stream is closed here as well.
                        stream.Flush();
                        stream.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML File", ex);
            }
        }
        /// <summary>
        /// This method writes the dataObject passed to the XML file
        /// </summary>
        /// <remarks> This routine writes the dataObject passed to the XML file.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> DataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>
        /// <param name="stream"> File Stream to write data into</param>
        /// <param name="stylesheet"> Stylesheet if any to be applied</param>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, Stream stream, string stylesheet)
        {
            try
            {
                // Declare and Initialize the output streamer
                IDataObjectOutputStream streamer = GetXMLOutputStreamer(dictionary, stylesheet);
                if (stream != null)
                {
                    try
                    {
                        // Write the DataObject to XMLFile
                        streamer.WriteDataObject(stream, dataObject);
                    }
                    finally
                    {
                        // The caller's stream is closed here as well.
                        stream.Flush();
                        stream.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML File", ex);
            }
        }
        /// <summary>
        /// This method writes the dataObject passed to the XML file
        /// </summary>
        /// <remarks> This routine writes the dataObject passed to the XML file.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> DataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>
        /// <param name="url"> URI to write data into</param>
        /// <param name="stylesheet"> Stylesheet if any to be applied</param>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, string url, string stylesheet, bool minimalOutput, bool streamBulk)
        {
            // This overload opens the file itself from url. Every failure, including opening the
            // file, is reported as FailException.
            try
            {
                // Declare and Initialize the output streamer
                IDataObjectOutputStream streamer = GetXMLOutputStreamer(dictionary, stylesheet);
                // Set other settings
                if (minimalOutput)
                {
					// minimalOutput turns off the DTD, the representation and tag numbers. Each is
					// applied only if the streamer implements the matching interface; otherwise it
					// is skipped without error.
					if (streamer is IDataObjectOutputXMLWriter)
                    {
						((IDataObjectOutputXMLWriter)streamer).IsWritingDTD = false;
                    }
						
					if (streamer is IDataObjectOutputStreamSettings)
                    {
                        ((IDataObjectOutputStreamSettings)streamer).IsWritingRepresentation = false;
                        ((IDataObjectOutputStreamSettings)streamer).IsWritingTagNumber = false;
                    }
                }
				
				// streamBulk applies whether or not minimalOutput is set, and only if the streamer
				// implements IStreamSettings.
				if(streamer is IStreamSettings)
				{
					((IStreamSettings)streamer).IsStreamingIBulkData = streamBulk;
				}

                // The file is opened only after all settings are applied. A bad path or null url
                // throws here and is wrapped below.
                Stream stream = GetStreamForOutput(url);
                if (stream != null)
                {
                    try
                    {
                        // Write the DataObject to XMLFile
                        streamer.WriteDataObject(stream, dataObject);
                    }
                    finally
                    {
                        // Closing releases the file handle even when the write fails.
                        stream.Flush();
                        stream.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML File", ex);
            }
        }
        /// <summary>
        /// This method writes the dataObject passed to an XML string
        /// </summary>
        /// <remarks> This routine writes the dataObject passed to the XML string.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> DataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>        
        /// <param name="stylesheet"> Stylesheet if any to be applied, can be null</param>
        public static string WriteDataObjectToXMLString(IDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            try
            {
                // The writer is configured first. If the broker or a cast fails, no builder is
                // allocated and the error becomes FailException.
                IDataObjectOutputTextWriter textWriter = GetXMLOutputTextWriter(dictionary, stylesheet);
                // string gathers its capacity by doubling 
                // so initial size should be sufficiently large
                // Must use large size to avoid frequent
                // Heap Allocations
                StringBuilder strBuilder = new StringBuilder(2048);
                // Enclose in using TextWriter to ensure that it will be disposed.
                using (TextWriter writer = new StringWriter(strBuilder))
                {
                    textWriter.WriteDataObject(writer, dataObject);
                }
                // Read after the using block has disposed the writer; the builder keeps its
                // contents.
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML String", ex);
            }
        }
        /// <summary>
        /// This method writes an IHierarchicalDataObject passed to an XML string
        /// </summary>
        /// <remarks> This routine writes the dataObject passed to the XML string.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> IHierarchicalDataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>        
        /// <param name="stylesheet"> Stylesheet if any to be applied, can be null</param>
        public static string WriteHierarchicalDataObjectToXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            try
            {
                // Built the same way as for a plain data object, with the same settings and
                // stylesheet.
                IDataObjectOutputTextWriter textWriter = GetXMLOutputTextWriter(dictionary, stylesheet);
                // string gathers its capacity by doubling 
                // so initial size should be sufficiently large
                // Must use large size to avoid frequent
                // Heap Allocations
                StringBuilder strBuilder = new StringBuilder(2048);
                // Enclose in using TextWriterto ensure that it will be disposed.
                using (TextWriter writer = new StringWriter(strBuilder))
                {
                    textWriter.WriteHierarchicalDataObject(writer, dataObject);
                }
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML String", ex);
            }
        }
        /// <summary>
        /// This method writes an IPersistentDataObject passed to an XML string
        /// </summary>
        /// <remarks> This routine writes the dataObject passed to the XML string.
        /// This is done based on the Dictionary associated with the AppDomain if the user has not specified his/her own dictionary.</remarks>
        /// <param name="dataObject"> IPersistentDataObject passsed by the user </param>
        /// <param name="dictionary"> Dictionary to be chosen or Null</param>        
        /// <param name="stylesheet"> Stylesheet if any to be applied, can be null</param>
        public static string WritePersistentDataObjectToXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            try
            {
                // Built the same way as for a plain data object, with the same settings and
                // stylesheet.
                IDataObjectOutputTextWriter textWriter = GetXMLOutputTextWriter(dictionary, stylesheet);
                // string gathers its capacity by doubling 
                // so initial size should be sufficiently large
                // Must use large size to avoid frequent
                // Heap Allocations
                StringBuilder strBuilder = new StringBuilder(2048);
                // Enclose in using TextWriterto ensure that it will be disposed.
                using (TextWriter writer = new StringWriter(strBuilder))
                {
                    textWriter.WritePersistentDataObject(writer, dataObject);
                }
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                // Raise a fail exception on an error
                throw new FailException("Can not write the input dataObject to the XML String", ex);
            }
        }
        #endregion

        #region PRIVATE ROUTINES
        /// <summary>
        /// The broker is loaded on first use and cached in the static field. If GetBroker returns
        /// null, the next call tries again.
        /// </summary>
        private static IBroker XmlStreamerBroker
        {
            get
            {
                if (broker == null)
                {
                    broker = BrokerUtilities.GetBroker("XML_STREAMER");
                }
                return broker;
            }
        }
        /// <summary>
        /// Every public XML file writer uses this. Bulk data is written as hex and attribute names
        /// are written. The stylesheet is passed through as given, null included. The broker's
        /// "IDataObjectOutputStream" entry must also implement IDataObjectOutputStreamCtl and
        /// IDataObjectOutputXMLWriter, or a cast here throws.
        /// </summary>
        private static IDataObjectOutputStream GetXMLOutputStreamer(IDataDictionary dictionary, string stylesheet)
        {
            // Declare the dictionary to be used
            IDataDictionary dictionaryNotNull;
            // Code to choose dictionary
            if (dictionary == null)
            {
                dictionaryNotNull = Dictionary.Dictionary.CompleteMultiDictionary;
            }
            else
            {
                dictionaryNotNull = dictionary;
            }
            // Each call gets a new instance, so the minimalOutput and streamBulk changes in the
            // url overload affect only that call.
            IDataObjectOutputStream outputStreamer = (IDataObjectOutputStream)XmlStreamerBroker.CreateInstance("IDataObjectOutputStream");
            // Initialize the settings for the output Stream
            IDataObjectOutputStreamCtl outputStreamerSettings = (IDataObjectOutputStreamCtl)outputStreamer;
            outputStreamerSettings.Dictionary = dictionaryNotNull;
            outputStreamerSettings.IsUsingHexForBulk = true;
            outputStreamerSettings.IsWritingAttributeNames = true;
            ((IDataObjectOutputXMLWriter)outputStreamer).StyleSheet = stylesheet;
            return outputStreamer;
        }
        /// <summary>
        /// Same settings as GetXMLOutputStreamer, for the string writers; keep the two in step so
        /// strings and files match.
        /// </summary>
        private static IDataObjectOutputTextWriter GetXMLOutputTextWriter(IDataDictionary dictionary, string stylesheet)
        {
            // Declare the dictionary to be used
            IDataDictionary dictionaryNotNull;
            // Code to choose dictionary
            if (dictionary == null)
            {
                dictionaryNotNull = Dictionary.Dictionary.CompleteMultiDictionary;
            }
            else
            {
                dictionaryNotNull = dictionary;
            }
            // The broker's "IDataObjectOutputTextWriter" entry must also implement
            // IDataObjectOutputStreamCtl and IDataObjectOutputXMLWriter.
            IDataObjectOutputTextWriter outputStreamer = (IDataObjectOutputTextWriter)XmlStreamerBroker.CreateInstance("IDataObjectOutputTextWriter");
            // Initialize the settings for the output Stream
            IDataObjectOutputStreamCtl outputStreamerSettings = (IDataObjectOutputStreamCtl)outputStreamer;
            // Set the settings for the output streamer
            outputStreamerSettings.Dictionary = dictionaryNotNull;
            outputStreamerSettings.IsUsingHexForBulk = true;
            outputStreamerSettings.IsWritingAttributeNames = true;
            ((IDataObjectOutputXMLWriter)outputStreamer).StyleSheet = stylesheet;
            return outputStreamer;
        }
        /// <summary>
        /// This routine returns a stream based on the fileURL parameter. The fileURL parameter must be an 
        /// XMLStream or XMLFile.
        /// </summary>
        /// <remarks> 
        /// This routine returns a stream based on the fileURL parameter. The fileURL parameter must be an 
        /// XMLStream or XMLFile.
        /// </remarks>
        /// <param name="fileURL"> Contains the Stream Information </param>
        private static Stream GetStreamForOutput(string fileURL)
        {
            Stream outputFileStream;
            // FileMode.Create makes a new file or truncates an existing one; FileAccess.Write
            // opens it write-only. Open errors propagate to the caller's try.
            outputFileStream = new FileStream(fileURL, FileMode.Create, FileAccess.Write);
            return outputFileStream;
        }        
        #endregion
        }
}
