/*
 * Unit tests that pin down the formatting, comparison and value representation helpers, the
 * toolkit's null handling and the in-memory bulk copy. Each test is independent and builds its own
 * inputs, so the tests can run in any order. The representation tests also fix which list numbers
 * DataDictionaryFactory can accept, since its parsers call the same validity checks with true.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

public class BuildTests
{
  [Fact]
  public void TagFormatsWithAndWithoutBracketsAndPrefix()
  {
    // The group sits in the high 16 bits and the element in the low 16, so 0x0010 and 0x0020
    // combine to 0x00100020.
    uint tag = Tag.GetTag( 0x0010, 0x0020 );
    Assert.Equal( 0x00100020u, tag );
    Assert.Equal( "(0x0010,0x0020)", Tag.ToString( tag ) );
    Assert.Equal( "(0x0010,0x0020)", new Tag( 0x0010, 0x0020 ).ToString() );
    // The flag combinations below each fix one output format: plain eight digits, comma-separated,
    // or bracketed with 0x prefixes and a space.
    Assert.Equal( "00100020", Tag.ToString( tag, false, false, true ) );
    Assert.Equal( "0010,0020", Tag.ToString( tag, false, false, false ) );
    Assert.Equal( "(0x0010 0x0020)", Tag.ToString( tag, true, true, false ) );
    Assert.Equal( "(0x0010)", Tag.GetGroup( tag, true, true ) );
    Assert.Equal( "0020", Tag.GetElement( tag, false, false ) );
    Assert.Equal( 0x0010u, new Tag( tag ).GetGroup() );
    Assert.Equal( 0x0020u, Tag.GetElement( tag ) );
    // Hex digits are expected in lower case, as in 7fe0.
    Assert.Equal( "(0x7fe0,0x0010)", Tag.ToString( 0x7FE00010 ) );
  }

  [Fact]
  public void TagComparesAndRejectsDigitsOutOfRange()
  {
    Assert.Equal( CompareResult.IsSmallerThan, Tag.Compare( 1, 2 ) );
    Assert.Equal( CompareResult.IsEqualTo, Tag.Compare( 2, 2 ) );
    Assert.Equal( CompareResult.IsLargerThan, Tag.Compare( 3, 2 ) );
    // Digit 15 in radix 16 gives 'f'; the two calls below are expected to throw
    // ArgumentOutOfRangeException.
    Assert.Equal( 'f', Tag.CharacterForDigit( 15, 16 ) );
    Assert.Throws<ArgumentOutOfRangeException>( () => Tag.CharacterForDigit( 10, 10 ) );
    Assert.Throws<ArgumentOutOfRangeException>( () => Tag.CharacterForDigit( 3, 8 ) );
  }

  [Fact]
  public void VRStringUtilAcceptsListVRsOnlyFromDefinitions()
  {
    // List numbers (1000 and up) count as valid only when the second argument is true, which is
    // how DataDictionaryFactory's parsers call these checks.
    Assert.True( VRStringUtil.IsValidPmsvR( ValueRepresentation.PVR_LIST_WILDCARD, true ) );
    Assert.False( VRStringUtil.IsValidPmsvR( ValueRepresentation.PVR_LIST_WILDCARD, false ) );
    Assert.True( VRStringUtil.IsValidDicomVr( ValueRepresentation.DVR_LIST_OW_OB, true ) );
    Assert.False( VRStringUtil.IsValidDicomVr( ValueRepresentation.DVR_LIST_OW_OB, false ) );
    Assert.False( VRStringUtil.IsValidDicomVr( 27, true ) );
    // NOT_SET passes with two arguments but fails when the third argument is false.
    Assert.True( VRStringUtil.IsValidDicomVr( ValueRepresentation.NOT_SET, false ) );
    Assert.False( VRStringUtil.IsValidDicomVr( ValueRepresentation.NOT_SET, false, false ) );
    Assert.False( VRStringUtil.IsValidPmsvR( ValueRepresentation.NOT_SET, false, false ) );
  }

  [Fact]
  public void VRStringUtilGivesDefaultsForListVRsAndFailsForOthers()
  {
    // Each list maps to one default member, for example OW for the OW;OB list; a non-list number
    // throws FailException instead.
    Assert.Equal( ValueRepresentation.DVR_OW, VRStringUtil.GetDefaultDicomVrFromVrList( ValueRepresentation.DVR_LIST_OW_OB ) );
    Assert.Equal( ValueRepresentation.DVR_US, VRStringUtil.GetDefaultDicomVrFromVrList( ValueRepresentation.DVR_LIST_US_SS ) );
    Assert.Equal( ValueRepresentation.PVR_2_INT_16_ARRAY, VRStringUtil.GetDefaultPmsVrFromVrList( ValueRepresentation.PVR_LIST_INT_16_OR_BYTE_ARRAY ) );
    Assert.Equal( ValueRepresentation.PVR_3_U_INT_16, VRStringUtil.GetDefaultPmsVrFromVrList( ValueRepresentation.PVR_LIST_WILDCARD ) );
    Assert.Throws<FailException>( () => VRStringUtil.GetDefaultDicomVrFromVrList( ValueRepresentation.DVR_US ) );
    Assert.Throws<FailException>( () => VRStringUtil.GetDefaultPmsVrFromVrList( ValueRepresentation.PVR_1_INT_16 ) );
  }

  [Fact]
  public void VRStringUtilFindsConflictsForEachListVR()
  {
    // A single representation conflicts with a list only when it is not a member of it. The
    // wildcard list accepts any member, two different single representations always conflict, and
    // NOT_SET conflicts with nothing.
    Assert.False( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_OB, ValueRepresentation.DVR_LIST_OW_OB ) );
    Assert.True( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_US, ValueRepresentation.DVR_LIST_OW_OB ) );
    Assert.False( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_SS, ValueRepresentation.DVR_LIST_US_SS ) );
    Assert.False( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_OW, ValueRepresentation.DVR_LIST_US_SS_OW ) );
    Assert.True( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_OW, ValueRepresentation.DVR_LIST_US_SS ) );
    Assert.False( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_OW, ValueRepresentation.DVR_LIST_WILDCARD ) );
    Assert.True( VRStringUtil.ConflictingDicomVR( ValueRepresentation.DVR_OW, ValueRepresentation.DVR_OB ) );
    Assert.False( VRStringUtil.ConflictingPmsVR( ValueRepresentation.PVR_0_BYTE_ARRAY, ValueRepresentation.PVR_LIST_INT_16_OR_BYTE_ARRAY ) );
    Assert.False( VRStringUtil.ConflictingPmsVR( ValueRepresentation.PVR_1_INT_16, ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16 ) );
    Assert.False( VRStringUtil.ConflictingPmsVR( ValueRepresentation.PVR_4_U_INT_16_ARRAY, ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16_ARRAY ) );
    Assert.True( VRStringUtil.ConflictingPmsVR( ValueRepresentation.PVR_1_INT_16, ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16_ARRAY ) );
    Assert.False( VRStringUtil.ConflictingPmsVR( ValueRepresentation.NOT_SET, ValueRepresentation.PVR_1_INT_16 ) );
  }

  [Fact]
  public void VRStringUtilNamesRepresentations()
  {
    Assert.Equal( "VR_PN", VRStringUtil.DicomVrString( 14 ) );
    // A list has a readable name as a definition, but the plain name method marks it illegal
    // outside definitions.
    Assert.Equal( "VR_OW;OB", VRStringUtil.DicomVrDefinitionString( ValueRepresentation.DVR_LIST_OW_OB ) );
    Assert.Equal( "<Illegal VR-list for non-def: VR_OW;OB>", VRStringUtil.DicomVrString( ValueRepresentation.DVR_LIST_OW_OB ) );
    Assert.Equal( "<dicomVR not set>", VRStringUtil.DicomVrString( ValueRepresentation.NOT_SET ) );
    Assert.Equal( "<Illegal dicomVR 99>", VRStringUtil.DicomVrString( 99 ) );
    Assert.Equal( "IInt16", VRStringUtil.PmsVrString( 1 ) );
    Assert.Equal( "Wildcard", VRStringUtil.PmsVrDefinitionString( ValueRepresentation.PVR_LIST_WILDCARD ) );
    Assert.Equal( "<Illegal pmsVR-list for non-def: Wildcard>", VRStringUtil.PmsVrString( ValueRepresentation.PVR_LIST_WILDCARD ) );
    Assert.Equal( "<pmsVR not set>", VRStringUtil.PmsVrString( ValueRepresentation.NOT_SET ) );
  }

  [Fact]
  public void DataObjectToolkitBindsThePrivateAssembly()
  {
    // Passing a null data object is expected to give null, not an exception.
    Assert.Null( DataObjectToolkit.GetAttributeValue( null, 0x00100010 ) );
  }

  [Fact]
  public void BulkDataCopyToCopiesBytes()
  {
    // 70000 bytes exceeds the 65536-byte segment, so the copy takes two passes: 65536 bytes at
    // offset 0, then min(65536, 70000 - 65536) = 4464 at offset 65536.
    byte[] bytes = new byte[70000];
    // The fixed seed makes the random bytes the same on every run, so a failure can be reproduced.
    new Random( 1 ).NextBytes( bytes );
    BulkData target = new BulkData( bytes.Length );
    BulkDataUtil.BulkDataCopyTo( new BulkData( bytes ), target );
    byte[] copied = new byte[bytes.Length];
    // The whole target is read back in one call; count = min(70000, 70000 - 0) = 70000.
    target.GetBulkSegment( 0, copied.Length, ref copied, 0 );
    Assert.Equal( bytes, copied );
  }
}
