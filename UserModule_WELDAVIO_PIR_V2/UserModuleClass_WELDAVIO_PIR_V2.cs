/*
 * Matches a configured sensor name against device sync notifications, then mirrors that sensor's
 * motion state and last detection time onto the module's outputs. At start-up the module shows the
 * configured name, waits for initialization, and then attaches two handlers to static events on
 * WeldaVioDevice. The sync handler stores the matching sensor's id in ID. The motion handler drops
 * every event whose id differs from ID, so motion is reported only after a matching sync has run.
 * ID is the only state the two handlers share.
 */
using System;
using Crestron.SimplSharp;                          				// For Basic SIMPL# Classes
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;
using JALDERA;

namespace UserModule_WELDAVIO_PIR_V2
{
    public class UserModuleClass_WELDAVIO_PIR_V2 : SplusObject
    {
        /// <summary>
        /// Static, so every instance of this module shares one lock; it is held while handlers are
        /// attached to the static device events.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        
        Crestron.Logos.SplusObjects.DigitalOutput PIR_ACTIVE;
        Crestron.Logos.SplusObjects.StringOutput NAME__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput TIMESTAMP__DOLLAR__;
        WeldaVioDevice DEV;
        StringParameter PIRNAME;
        ushort POLLRATE;
        ushort FIRSTRUN;
        ushort POLLINGACTIVE;
        ushort LASTLEVEL;
        /// <summary>
        /// Id of the matched sensor, holding up to 64 ASCII characters; ONSYNCUPDATE writes it and
        /// ONPIRUPDATE reads it to filter events.
        /// </summary>
        CrestronString ID;
        
        
        /// <summary>
        /// Runs for every sync notification from any device, and the cast expects the sender to be
        /// a SyncEventArgs. Only a name equal to the PIRNAME parameter changes state, so a later
        /// sync with the same name replaces the stored id and nickname.
        /// </summary>
        public void ONSYNCUPDATE ( Object __sender__ )
        { 
            JALDERA.SyncEventArgs SYNCEVENT;
            SYNCEVENT = (JALDERA.SyncEventArgs)__sender__;
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 103;
                Trace ( "PIR_SYNC_EVENT({0}): name: {1}, id: {2}" , PIRNAME , SYNCEVENT . Name , SYNCEVENT . ID ) ; 
                __context__.SourceCodeLine = 104;
                if ( Functions.TestForTrue ( Functions.BoolToInt ( SYNCEVENT.Name == (CrestronString)PIRNAME ) ) ) 
                    { 
                    __context__.SourceCodeLine = 106;
                    Trace ( "onSyncEvent: {0}, ({1})" , SYNCEVENT . Name , SYNCEVENT . ID ) ; 
                    __context__.SourceCodeLine = 107;
                    ID  .UpdateValue ( SYNCEVENT . ID ) ; 
                    __context__.SourceCodeLine = 108;
                    NAME__DOLLAR__  .UpdateValue ( SYNCEVENT . Nickname ) ; 
                    } 
                
            }
            finally
            {
                ObjectFinallyHandler();
            
            }
            
        } 
        
    /// <summary>
    /// Runs for every motion event from any sensor, and the cast expects a PirEventArgs; events
    /// carrying another id return before any output changes.
    /// </summary>
    public void ONPIRUPDATE ( Object __sender__ )
        { 
            JALDERA.PirEventArgs PIREVENT;
            PIREVENT = (JALDERA.PirEventArgs)__sender__;
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 114;
                Trace ( "onPirUpdate - id: {0}, eid: {1}" , ID  .ToString() , PIREVENT .  ID) ; 
                __context__.SourceCodeLine = 115;
                if ( Functions.TestForTrue ( Functions.BoolToInt ( PIREVENT.ID != ID ) ) ) 
                    {__context__.SourceCodeLine = 115; return;}
                __context__.SourceCodeLine = 117;
                Trace ( "onPirEvent: {0:d}, ({1})" , PIREVENT . On , PIREVENT . ID ) ; 
                __context__.SourceCodeLine = 118;
                // On is copied straight to the digital output, so 1 raises PIR_ACTIVE and 0 clears
                // it.
                PIR_ACTIVE  .Value = (ushort) ( PIREVENT.On ) ; 
                __context__.SourceCodeLine = 119;
                // The timestamp is written only on detection, so the output keeps the time of the
                // last detection after motion clears. For example, On=1 at time T sets it to T,
                // and a following On=0 leaves it at T.
                if ( Functions.TestForTrue ( Functions.BoolToInt ( PIREVENT.On == 1 ) ) ) 
                    { 
                    __context__.SourceCodeLine = 120;
                    TIMESTAMP__DOLLAR__  .UpdateValue ( PIREVENT . TimeStamp ) ; 
                    } 
                
            }
            finally
            {
                ObjectFinallyHandler();
            
            }
            
        } 
        
    public override object FunctionMain (  object __obj__ ) 
        { 
        try
        {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            __context__.SourceCodeLine = 131;
            // Shows the configured name until a matching sync replaces it with the sensor's
            // nickname.
            NAME__DOLLAR__  .UpdateValue ( (CrestronString)PIRNAME  ) ; 
            __context__.SourceCodeLine = 132;
            POLLINGACTIVE = (ushort) ( 0 ) ; 
            __context__.SourceCodeLine = 133;
            FIRSTRUN = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 135;
            // Handlers are attached only after this wait returns, so events reach them only once
            // the module is initialized.
            WaitForInitializationComplete ( ) ; 
            __context__.SourceCodeLine = 136;
            // Both handlers go onto static events shared by every instance, so each instance
            // receives every device's events and filters them itself; the shared lock serializes
            // these subscriptions.
            try { g_criticalSection.Enter();
            JALDERA . WeldaVioDevice . SyncEvent  += new JALDERA.WeldaVioDevice.SimplSyncEventHandler ( ONSYNCUPDATE ) ; } finally { g_criticalSection.Leave(); }
            
            __context__.SourceCodeLine = 137;
            try { g_criticalSection.Enter();
            JALDERA . WeldaVioDevice . PirEvent  += new JALDERA.WeldaVioDevice.SimplPirEventHandler ( ONPIRUPDATE ) ; } finally { g_criticalSection.Leave(); }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(); }
        return __obj__;
        }
    
    public override void LogosSplusInitialize()
    {
        _SplusNVRAM = new SplusNVRAM( this );
        
        ID  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 64, this );
        
        // Each output and the parameter are registered under their index constants, which tie
        // these objects to the module's signals.
        PIR_ACTIVE = new Crestron.Logos.SplusObjects.DigitalOutput( PIR_ACTIVE__DigitalOutput__, this );
        m_DigitalOutputList.Add( PIR_ACTIVE__DigitalOutput__, PIR_ACTIVE );
        
        NAME__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( NAME__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( NAME__DOLLAR____AnalogSerialOutput__, NAME__DOLLAR__ );
        
        TIMESTAMP__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( TIMESTAMP__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( TIMESTAMP__DOLLAR____AnalogSerialOutput__, TIMESTAMP__DOLLAR__ );
        
        PIRNAME = new Crestron.Logos.SplusObjects.StringParameter( PIRNAME__Parameter__, this );
        m_ParameterList.Add( PIRNAME__Parameter__, PIRNAME );
        
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
    
    }
    
    public override void LogosSimplSharpInitialize()
    {
        // The events this module listens to are static and are reached through the type, not
        // through DEV.
        DEV = new WeldaVioDevice();
        
    }
    
    public UserModuleClass_WELDAVIO_PIR_V2 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    
    /// <summary>
    /// Digital and string outputs are numbered separately, which is why two indices are 0.
    /// </summary>
    const uint PIR_ACTIVE__DigitalOutput__ = 0;
    const uint NAME__DOLLAR____AnalogSerialOutput__ = 0;
    const uint TIMESTAMP__DOLLAR____AnalogSerialOutput__ = 1;
    const uint PIRNAME__Parameter__ = 10;
    
    [Crestron.Logos.SplusObjects.SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
    }
    
    #pragma warning disable 0649
    SplusNVRAM _SplusNVRAM = null;
    
    public class __CEvent__ : CEvent
    {
        public __CEvent__() {}
        public void Close() { base.Close(); }
        /// <summary>
        /// These wrappers turn the base bool results into 1 or 0.
        /// </summary>
        public int Reset() { return base.Reset() ? 1 : 0; }
        public int Set() { return base.Set() ? 1 : 0; }
        public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
    public class __CMutex__ : CMutex
    {
        public __CMutex__() {}
        public void Close() { base.Close(); }
        public void ReleaseMutex() { base.ReleaseMutex(); }
        public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
     }
    /// <summary>
    /// Returns 1 for null and 0 otherwise.
    /// </summary>
    public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
}

}
