namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom
{
  using System;
  using System.Text;
  using System.Diagnostics;

  using Base = Zentevik.EvvaVex.Public.Utilities.Base;

  /// <summary> DICOM UID Generator class. Class generator is inspired by java UIDGenerator class.
  ///
  /// @manual_include_item
  /// ToolKit.dll
  /// @manual_include_item
  /// Foundation.dll
  /// @manual_include_item
  /// Fwk_Wrapper_ConfigNet.dll
  /// </summary>
  public class DicomUIDGenerator
  {
    /// <summary>
    /// Set by Init to "implementationClassUID.serial.1.pid." and null until then. The trailing dot
    /// lets the timestamp be appended directly.
    /// </summary>
    private static string uidPrefix = null;

    /// <summary>
    /// Milliseconds since the Unix epoch of the last UID issued. It never decreases, so UIDs stay
    /// distinct even if the system clock is set back.
    /// </summary>
    private static long lastUniqueTimestamp = 0L;
    private static bool initialized = false;
    /// <summary>
    /// Counts the UIDs issued in the current millisecond. The first call made with a clock after
    /// the epoch resets it to 1, so this starting value never appears in a UID.
    /// </summary>
    private static int unique = 2;
    /// <summary>
    /// Fixed component placed between the serial number and the process id in the prefix.
    /// </summary>
    private const int MIP = 1;

    /// <summary> 
    /// This property returns the Initialized variable which identifies if theDICOM UID Generator class was 
    /// initialized or not. When not initialized this should signify that the user invoked the creation of unique DICOM UIDs
    /// without invoking first the DicomUIDGenerator.Init(...) method. This may signify that the application is used only for test purpose.
    /// </summary>
    /// <returns>Returns the Initialized variable.
    /// @preconditions:
    /// @pre none.
    ///@exceptions:
    ///@except none.
    ///@notes: none
    /// </returns>
    /// <example><br/>
    /// Code Example demonstrating how the DicomUIDGenerator.Initialized property is being used:<br/><br/>
    /// <code language="C#">
    /// if (DicomUIDGenerator.Initialized == true)
    /// //then the application has initialized the DICOMUID.
    /// {
    ///   DerivedSop.DerivationDescriptionUid = DicomUIDGenerator.DicomUID;
    /// }
    /// else   
    /// {
    ///   throw new InformationException("DICOM UID Generator class not initialized.  Test environment in place.  Report this to System Integration.");
    /// }
    /// </code>
    /// </example>
    /// <impl_notes> <b>Implementation notes:</b><br/><br/>
    /// @impl_item
    ///  The method simply returns the Initialized variable.
    /// </impl_notes>
    public static bool Initialized
    {
      get
      {
        return initialized;
      }
    }

    /// <summary> 
    /// This property returns the next unique DICOM UID.
    /// </summary>
    /// <returns>Returns a string or null if the DICOM UID Generator class was not initialized and no test deployment is in place.
    /// @preconditions:
    /// @pre The DICOM UID Generator class must be already initialized by the call to Init(...) method.
    ///  <b>Else if the DICOM UID Generator class is not initialized, a FailException is thrown. This determines that the DICOM UID Generator 
    ///  class is not properly used as it should have been initialized. </b><br/>
    ///@notes: throws FailException
    /// </returns>
    /// <example><br/>
    /// Code Example demonstrating how the DicomUIDGenerator.DicomUID property is being used:<br/><br/>
    /// <code language="C#">
    /// DerivedSop.DerivationDescriptionUid = DicomUIDGenerator.DicomUID;
    /// ...  Assuming that the  DICOM UID Generator class is already initialized.
    /// </code>
    /// </example>
    /// <impl_notes>
    /// <b>Implementation notes:</b><br/><br/>
    /// @impl_item
    /// Constructs an unique enough DICOM UID based on increasing time and unique in increasing value.
    ///@impl_item
    /// This method will throw a FailException if a DicomUIDGenerator.Init(...) was not called before this method. This determines that  
    /// not the entire Foundation was properly loaded in place, and consequently the DicomUIDGenerator.Init(...) 
    /// while testing will be overwritten prior to first test! (No deploy of the test code can happen in this scenario) .
    /// </impl_notes>
    public static string DicomUID
    {
      get 
      {
        // Serializes the read-modify-write of the timestamp and counter, so two threads never
        // receive the same UID.
        lock(typeof(DicomUIDGenerator))
        {
          // The created instance is not used. Only Init sets the flag, so it is checked again
          // below to see whether creating the instance led to Init.
          if (!initialized)
          {
            //Finds the creator through the class factory
            Base.Factory.CreateInstance("IConfigurationAccessLayer");
          }

          if (!initialized)
          {
            // This should not happen. Do notify if it happens.
            throw new Public.Exceptions.FailException("The class DicomUIDGenerator is not initialized. (When you are just testing then add an Init(x,y) in your test)");
          }
          // If the clock reads earlier than the last UID, the last timestamp is reused and the
          // counter suffix keeps the UIDs distinct.
          long timestamp = Math.Max((DateTime.UtcNow.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond, lastUniqueTimestamp); // Begin to count from 1.1.1970 (UTC), never going back

          StringBuilder uidBuf = new StringBuilder(uidPrefix);
          uidBuf.Append(timestamp);
          // With prefix P, the first call in millisecond 1000 gives "P1000", and the next two give
          // "P1000.2" and "P1000.3". The first call in a later millisecond drops the suffix.
          if (timestamp == lastUniqueTimestamp)
          {
            unique++;
            uidBuf.Append('.').Append(unique);
          }
          else
          {
            lastUniqueTimestamp = timestamp;
            // Set to 1 so that the next call in the same millisecond appends ".2".
            unique = 1;
          }
          
          return uidBuf.ToString();
        }
      }
    }

    /// <summary> This method defines the equipment data needed to be able to construct the DICOM UID
    /// prior to reading its property. This method is invoked when a new instance of StorageApplicationDataSet or 
    /// others (implementing IStorageApplicationSetCreator) is being created at Startup.
    /// </summary>
    /// <param name="implementationClassUID">Mapped as E1.uid, Zentevik specific value: 1.3.46.670589.5.0.8</param>
    /// <param name="equipmentDeviceSerialNumber">Mapped as E7.SN, Zentevik specific value: 466000000000</param>
    /// <returns>.
    /// @preconditions:
    /// @pre Arg equipmentDeviceSerialNumber cannot be null.
    ///@exceptions:
    ///FailException if arg equipmentDeviceSerialNumber is null.
    ///@notes: The invocation of this method will change the internal logic of the DICOM UID generator to be initialized
    ///  and fully enabled for use.
    /// </returns>
    /// <remarks>
    /// The invocation of this method will change the internal logic of the DICOM UID generator in such way that this will 
    ///  determine validation of the usage of DICOM UID generator (see Initialized property).
    /// </remarks>
    /// <example><br/>
    /// Code Example demonstrating how the DicomUIDGenerator.Init(implementationClassUID, equipmentDeviceSerialNumber) 
    /// method is being used:<br/><br/>
    /// <code language="C#">
    /// DicomUIDGenerator.Init("1.3.46.670589.5.0.8", "466000000000");
    /// ...  so that the DICOM UID will be enabled to use.
    /// </code>
    /// </example>
    /// <impl_notes><br/><b>Implementation notes:</b><br/><br/>
    /// @impl_item
    /// This method is invoked at CreateApplicationSopCommon(...) and CreateSeriesSopCommon(...),
    /// CreateSeriesSop(...)  via PatientStudyModuleDataSet(...) and Module01DataSet.cs 
    /// (implementing IPatientStudyModuleSetCreator) and is private.
    /// This means that at lease one instance for CommonSop is to be created 
    /// (the same goes for MipApplication and MipPostStore) prior to
    /// anything else to be able to enable the DicomUIDGenerator. This is the same as the 
    /// PatientStudyModuleDataSet and Module01DataSet invocations design. Please note that they are 
    /// invoked directly in the constructor, and any inheriting classes that redefine the constructor must 
    /// call :base(attributeArray, dictionary) in constructor in order to call the
    /// constructor of Module01DataSet that in turn 
    /// invokes its own constructor.
    ///</impl_notes>
    public static void Init(string implementationClassUID, string equipmentDeviceSerialNumber)
    {
      // Each process keeps its own timestamp and counter, so the process id in the prefix keeps
      // UIDs from concurrent processes apart.
      Process process = System.Diagnostics.Process.GetCurrentProcess();
      int pid = process.Id; // process id of the current process

      StringBuilder uidPrefixBuf = new StringBuilder(implementationClassUID);
      uidPrefixBuf.Append('.');
      // The check comes before any static field is assigned, so a failed Init leaves the previous
      // prefix and flag unchanged.
      if (equipmentDeviceSerialNumber == null)
      {
         throw new Public.Exceptions.FailException("Cannot generate DICOM UIDs as EquipmentDeviceSerialNumber is null");
      }

      uidPrefixBuf.Append(equipmentDeviceSerialNumber);
      uidPrefixBuf.Append('.');
      uidPrefixBuf.Append(MIP);
      uidPrefixBuf.Append('.');
      uidPrefixBuf.Append(pid);
      uidPrefixBuf.Append('.');
      // The prefix is assigned before the flag is set. A repeated Init replaces the prefix but
      // keeps the timestamp and counter.
      uidPrefix = uidPrefixBuf.ToString();
      initialized = true;
    }
  }
}
