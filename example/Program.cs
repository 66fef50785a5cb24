/*
 * Builds a data object with the DICOM dictionary and gives it a string, an unsigned 16-bit value,
 * a two-element double array and a one-item array of a nested data object. It then copies the
 * object through DataObjectToolkit, sets a different string on the copy and prints the string form
 * of both, so the two lines can be compared.
 */
using System;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;

/// <summary>
/// Creates a DICOM data object with a nested item, copies it and prints both.
/// </summary>
public static class Program
{
  public static void Main()
  {
    IDataDictionary dicom = Dict.DICOMDictionary;
    IDataObject image = DataObjectToolkit.CreateDataObject( "Image", dicom, "DEFAULT" );
    DataObjectToolkit.SetStringValue( image, 0x00100010, "Doe^John" );
    DataObjectToolkit.SetUInt16Value( image, 0x00280010, 512 );
    DataObjectToolkit.SetDoubleArrayValue( image, 0x00280030, new double[] { 0.25, 0.5 } );

    IDataObject item = DataObjectToolkit.CreateDataObject( "ReferencedImageItem", dicom, "DEFAULT" );
    DataObjectToolkit.SetStringValue( item, 0x00081155, "1.2.840.1" );
    // The item is built as its own data object first and then stored in the image as a one-element
    // data object array.
    DataObjectToolkit.SetDataObjectArrayValue( image, 0x00081140, new IDataObject[] { item } );

    IDataObject copy = DataObjectToolkit.CopyDataObject( image, dicom, null );
    DataObjectToolkit.SetStringValue( copy, 0x00100010, "Doe^Jane" );

    // The cast compiles for any interface type, but it succeeds at run time only if the created
    // data object also implements IDataAttributeValue.
    Console.WriteLine( "original: " + DataObjectToolkit.GetStringRepresentationOfValue( (IDataAttributeValue)image, true ) );
    Console.WriteLine( "copy:     " + DataObjectToolkit.GetStringRepresentationOfValue( (IDataAttributeValue)copy, true ) );
  }
}
