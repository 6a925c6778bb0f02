/*
 * Bridges SIMPL+ signals to a WeldaVioDevice: a push on the enable input starts the device at the
 * POLLRATE poll rate, a release disables it, and a push on the start-auth input begins an online
 * sign-in. FunctionMain clears state, arms a 100 wait whose callback sets READY, then subscribes
 * three handlers to events on the WeldaVioDevice type. Until READY is set, the enable input is
 * ignored. The auth handlers share CURRENTAUTHSTATE to drop repeated states, and all of them route
 * status through SETAUTHSTATUS. LOCALREADY mirrors the device's local-ready flag.
 */
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using Crestron.SimplSharpPro;
using Crestron.SimplSharpPro.CrestronThread;
using Crestron.SimplSharpPro.Diagnostics;
using Crestron.SimplSharpPro.EthernetCommunication;
using Crestron.SimplSharpPro.UI;

namespace UserModule_WELDAVIO_GATEWAY_V2
{
    /// <summary>
    /// One instance per placed module; each gets its own DEV, signals and auth state, while
    /// g_criticalSection is shared by every instance.
    /// </summary>
    public class UserModuleClass_WELDAVIO_GATEWAY_V2 : SplusObject
    {
        /// <summary>
        /// Static, so a single lock guards the event subscriptions of all module instances on the
        /// processor.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        /// <summary>
        /// Each index constant is both the signal's position on the module and the key it is
        /// registered under in LogosSplusInitialize; inputs and outputs of each kind count from
        /// zero.
        /// </summary>
        const uint ENABLE__DigitalInput__ = 0;
        const uint STARTAUTH__DigitalInput__ = 1;
        const uint ENABLED__DigitalOutput__ = 0;
        const uint AUTHPENDING__DigitalOutput__ = 1;
        const uint AUTHSUCCESS__DigitalOutput__ = 2;
        const uint AUTHFAILURE__DigitalOutput__ = 3;
        const uint LOCALREADY__DigitalOutput__ = 4;
        const uint AUTHSTATE__AnalogSerialOutput__ = 0;
        const uint VERIFICATION_URL__AnalogSerialOutput__ = 1;
        const uint USERCODE__AnalogSerialOutput__ = 2;
        /// <summary>
        /// Parameters use their own numbering, starting at 10, and are keyed the same way in
        /// m_ParameterList.
        /// </summary>
        const uint POLLRATE__Parameter__ = 10;
        const uint EMAIL__Parameter__ = 11;
        
        Crestron.Logos.SplusObjects.DigitalInput ENABLE;
        Crestron.Logos.SplusObjects.DigitalInput STARTAUTH;
        Crestron.Logos.SplusObjects.DigitalOutput ENABLED;
        Crestron.Logos.SplusObjects.DigitalOutput AUTHPENDING;
        Crestron.Logos.SplusObjects.DigitalOutput AUTHSUCCESS;
        Crestron.Logos.SplusObjects.DigitalOutput AUTHFAILURE;
        Crestron.Logos.SplusObjects.DigitalOutput LOCALREADY;
        Crestron.Logos.SplusObjects.AnalogOutput AUTHSTATE;
        Crestron.Logos.SplusObjects.StringOutput VERIFICATION_URL;
        Crestron.Logos.SplusObjects.StringOutput USERCODE;
        /// <summary>
        /// Created in LogosSimplSharpInitialize and driven only by the ENABLE and STARTAUTH
        /// handlers.
        /// </summary>
        JALDERA.WeldaVioDevice DEV;
        Crestron.Logos.SplusObjects.UShortParameter POLLRATE;
        Crestron.Logos.SplusObjects.StringParameter EMAIL;
        /// <summary>
        /// Last auth status shown: 0 none, 1 pending, 2 success, 3 failure, as SETAUTHSTATUS maps
        /// them. The handlers use it to skip repeats, and STARTAUTH resets it to 0 so the first
        /// status of a new sign-in is always shown.
        /// </summary>
        ushort CURRENTAUTHSTATE = 0;
        /// <summary>
        /// Stays 0 until the startup wait fires, then 1 for good; both ENABLE handlers return early
        /// while it is 0.
        /// </summary>
        ushort READY = 0;
        /// <summary>
        /// Delegate bound in LogosSplusInitialize; FunctionMain passes it to CreateWait.
        /// </summary>
        WaitFunction __SPLS_TMPVAR__WAITLABEL_0___Callback;
        
                /// <summary>
                /// Wraps CEvent so each bool result comes back as 1 or 0, the integer form SIMPL+
                /// code tests.
                /// </summary>
                public class __CEvent__ : CEvent
        {
            public __CEvent__() : base() {}
            
            
                        public void Close()
            {
                base.Close();
            }
            
             public int Reset()
            {
            if(!base.Reset()) return 0;
            return 1;
            }
            
        public int Set()
            {
            if(!base.Set()) return 0;
            return 1;
            }
            
             public int Wait( int timeOutInMs )
            {
            if(!base.Wait( timeOutInMs )) return 0;
            return 1;
            }
            
            
        } 
        
        /// <summary>
        /// Same bool-to-int wrapping for CMutex; only WaitForMutex returns a value.
        /// </summary>
        public class __CMutex__ : CMutex
        {
            public __CMutex__() : base() {}
            
            
                        public void Close()
            {
                base.Close();
            }
            
             public void ReleaseMutex()
            {
                base.ReleaseMutex();
            }
            
            public int WaitForMutex()
            {
            if(!base.WaitForMutex()) return 0;
            return 1;
            }
            
            
        } 
        
        /// <summary>
        /// Holds no fields, so nothing is kept in non-volatile memory; it is still registered as
        /// the module's NVRAM in LogosSplusInitialize.
        /// </summary>
        [SplusStructAttribute(-1, true, false)]
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {} 
            
            
        }
        
        SplusNVRAM _SplusNVRAM = null;
        
   
        
    /// <summary>
    /// Startup path: reset state, start the ready timer, wait for initialization, then subscribe to
    /// device events.
    /// </summary>
    public override object FunctionMain (  object __obj__ ) 
        { 
            try
            {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            
                    __context__.SourceCodeLine = 203;
        READY = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 204;
        // Starts the timer without blocking; READY becomes 1 only when
        // __SPLS_TMPVAR__WAITLABEL_0___CallbackFn runs, so a push on ENABLE before then does
        // nothing and is not replayed.
        CreateWait ( "__SPLS_TMPVAR__WAITLABEL_0__" , 100 , __SPLS_TMPVAR__WAITLABEL_0___Callback ) ;
        __context__.SourceCodeLine = 205;
        CURRENTAUTHSTATE = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 207;
        // Subscriptions come after this, so no device event reaches a handler before the module's
        // signals are initialized.
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 208;
        // The events are reached through the WeldaVioDevice type rather than DEV, so every module
        // instance subscribes to the same events and gets every auth, sync and local-ready
        // notification.
        g_criticalSection.Enter(); 
        try {JALDERA . WeldaVioDevice . AuthEvent  += new JALDERA.WeldaVioDevice.SimplAuthEventHandler(ONAUTHREQUEST); } finally { g_criticalSection.Leave();}
                    ;
        __context__.SourceCodeLine = 209;
        g_criticalSection.Enter(); 
        try {JALDERA . WeldaVioDevice . SyncEvent  += new JALDERA.WeldaVioDevice.SimplSyncEventHandler(ONSYNCUPDATE); } finally { g_criticalSection.Leave();}
                    ;
        __context__.SourceCodeLine = 210;
        g_criticalSection.Enter(); 
        try {JALDERA . WeldaVioDevice . LocalReady  += new JALDERA.WeldaVioDevice.SimplLocalReadyEventHandler(ONLOCALREADY); } finally { g_criticalSection.Leave();}
                    ;
        
        
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( ); }
            return __obj__;
        }
        
        /// <summary>
        /// Clears all three auth flags, then raises at most one, so the outputs never show two
        /// states together. Example: STATUS 3 sets pending, success and failure low, pulses
        /// AUTHFAILURE, and sets AUTHSTATE to 3. STATUS 0 or any value above 3 leaves all three low
        /// and still copies the value to AUTHSTATE.
        /// </summary>
        private void SETAUTHSTATUS (  SplusExecutionContext __context__, ushort STATUS ) 
            { 
            
                __context__.SourceCodeLine = 109;
        AUTHPENDING  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 110;
        AUTHSUCCESS  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 111;
        AUTHFAILURE  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 113;
        // Pending is held high until the next call, but success and failure are only pulsed with
        // Pulse(100, …), so they drop back low by themselves.
        if ( Functions.TestForTrue ( STATUS == 1 ) )
            {
            __context__.SourceCodeLine = 115;
            AUTHPENDING  .Value = (ushort) ( 1 ) ; 
            }
        else if ( Functions.TestForTrue ( STATUS == 2 ) )
            {
            __context__.SourceCodeLine = 116;
            Functions.Pulse ( 100, AUTHSUCCESS ) ; 
            }
        else if ( Functions.TestForTrue ( STATUS == 3 ) )
            {
            __context__.SourceCodeLine = 117;
            Functions.Pulse ( 100, AUTHFAILURE ) ; 
            }
            
        __context__.SourceCodeLine = 120;
        // Written for every STATUS, even ones the branches above do not match, so the analog
        // output always holds the raw value.
        AUTHSTATE  .Value = (ushort) ( STATUS ) ; 
        
        
            }
            
        /// <summary>
        /// Handler for a gather on a serial input. A Results value of -1 is logged as a timeout;
        /// otherwise the text and its length are traced. It re-arms the gather either way, and the
        /// finally block lets the input raise its next event even when an exception was caught.
        /// </summary>
        object GATHERCALLBACK ( object __EventInfo__ )
        
            { 
             GatherEventArgs __eInfo__ = (GatherEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode(); 
            
            
            __context__.SourceCodeLine = 125;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __eInfo__  .Results == Functions.ToSignedLongInteger( -( 1 ) ) ))  ) ) 
                { 
                __context__.SourceCodeLine = 126;
                Trace( "Timeout in GatherAsync\u000D\u000A") ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 128;
                Trace( " Received Message: {0} ({1:d})", __eInfo__ .RxString, (ushort)( Functions.Length( __eInfo__ .RxString ) )) ; 
                }
            
            
            __context__.SourceCodeLine = 132;
            Functions.RearmGatherAsync ( __eInfo__.Input) ; 
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { 
                ObjectFinallyHandler( ); 
                // Runs after exceptions too, so one failed callback does not stop later gather
                // events.
                __eInfo__.Input.SetCanSpawnEvent();
                
            }
            return this;
            
        }
        
    /// <summary>
    /// Handles device auth updates: it publishes the verification address and user code, then the
    /// status flags.
    /// </summary>
    public void ONAUTHREQUEST (object __sender__) 
        { 
         JALDERA.AuthEventArgs status = (JALDERA.AuthEventArgs) __sender__;
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            
            __context__.SourceCodeLine = 170;
            // Drops an update whose status matches the last one shown. Example: two status-1
            // events in a row update the address and code once; a later 3 passes.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( status.status == CURRENTAUTHSTATE ))  ) ) 
                {
                __context__.SourceCodeLine = 170;
                return ; 
                }
            
            
            __context__.SourceCodeLine = 172;
            // Recorded before the outputs are written, so a repeat arriving during the writes is
            // already dropped.
            CURRENTAUTHSTATE = (ushort) ( status.status ) ; 
            __context__.SourceCodeLine = 173;
            Trace( "OnAuthRequest: {0}, {1}", status .url , status .code ) ; 
            __context__.SourceCodeLine = 174;
            VERIFICATION_URL .UpdateValue ( status . url  ) ; 
            __context__.SourceCodeLine = 175;
            USERCODE .UpdateValue ( status . code  ) ; 
            
            __context__.SourceCodeLine = 177;
            // Flags are set after the address and code strings, so logic that reacts to
            // AUTHPENDING sees the new code already on USERCODE.
            SETAUTHSTATUS (  __context__ , (ushort)( status.status )) ; 
            
            
        }
        finally { ObjectFinallyHandler( ); }
        
    }
    
/// <summary>
/// Any sync update is taken as proof of sign-in. It forces the state to 2 and pulses success once;
/// later sync events return early until STARTAUTH or another auth status changes CURRENTAUTHSTATE.
/// </summary>
public void ONSYNCUPDATE (object __sender__) 
    { 
    JALDERA.SyncEventArgs value = (JALDERA.SyncEventArgs) __sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        
        
        __context__.SourceCodeLine = 182;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( CURRENTAUTHSTATE == 2 ))  ) ) 
            {
            __context__.SourceCodeLine = 182;
            return ; 
            }
        
        
        __context__.SourceCodeLine = 185;
        CURRENTAUTHSTATE = (ushort) ( 2 ) ; 
        __context__.SourceCodeLine = 186;
        SETAUTHSTATUS (  __context__ , (ushort)( CURRENTAUTHSTATE )) ; 
        
        
    }
    finally { ObjectFinallyHandler( ); }
    
}

/// <summary>
/// Copies the device's ready flag straight to LOCALREADY; it ignores READY and CURRENTAUTHSTATE.
/// </summary>
public void ONLOCALREADY (object __sender__) 
    { 
    JALDERA.LocalReadyEventArgs value = (JALDERA.LocalReadyEventArgs) __sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        
        
        __context__.SourceCodeLine = 191;
        LOCALREADY  .Value = (ushort) ( value.Ready ) ; 
        
        
    }
    finally { ObjectFinallyHandler( ); }
    
}

/// <summary>
/// Enables the device once startup is complete: it raises ENABLED and passes POLLRATE to
/// DEV.Inititialize.
/// </summary>
object ENABLE_OnPush_0 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __eInfo__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode( __eInfo__ );
        
        __context__.SourceCodeLine = 142;
        Trace( "ENABLE: ready = {0:d}", (ushort)( READY )) ; 
        __context__.SourceCodeLine = 143;
        // Until the startup wait has fired the push is only traced; ENABLED stays low and the
        // device is not started.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( READY == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 143;
            return this;
            }
        
        __context__.SourceCodeLine = 144;
        ENABLED  .Value = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 145;
        // ENABLED is raised before this call, so it is already high if the call throws into
        // ObjectCatchHandler.
        DEV . Inititialize ( POLLRATE  .Value , (ushort)( 0 ) , (ushort)( 1 )) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__eInfo__); }
    return this;
    
}

/// <summary>
/// On release, and only after startup, lowers ENABLED, clears all auth outputs through
/// SETAUTHSTATUS(0) and disables DEV. CURRENTAUTHSTATE is left unchanged.
/// </summary>
object ENABLE_OnRelease_1 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __eInfo__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode( __eInfo__ );
        
        __context__.SourceCodeLine = 151;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( READY == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 151;
            return this;
            }
        
        __context__.SourceCodeLine = 152;
        ENABLED  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 153;
        // Sends 0 straight to the outputs; this path does not go through the duplicate check in
        // the auth handlers.
        SETAUTHSTATUS (  __context__ , (ushort)( 0 )) ; 
        __context__.SourceCodeLine = 154;
        DEV . Disable ( ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__eInfo__); }
    return this;
    
}

/// <summary>
/// Starts a new sign-in; it does not check READY or ENABLED.
/// </summary>
object STARTAUTH_OnPush_2 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __eInfo__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode( __eInfo__ );
        
        __context__.SourceCodeLine = 159;
        // Cleared first so that the device's first status report of the new sign-in passes the
        // duplicate check in ONAUTHREQUEST, even when it matches the last sign-in.
        CURRENTAUTHSTATE = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 160;
        DEV . StartAuth ( ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__eInfo__); }
    return this;
    
}

/// <summary>
/// Runs once when the startup wait fires; its only job is to open the READY gate.
/// </summary>
public void __SPLS_TMPVAR__WAITLABEL_0___CallbackFn( object stateInfo )
{
try { Wait __LocalWait__ = (Wait)stateInfo;
    SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
    // Takes this wait off the module's active wait list so it cannot fire again.
    __LocalWait__.RemoveFromList();
    
        __context__.SourceCodeLine = 204;
        READY = (ushort) ( 1 ) ; 
        
        
        
    
    
}
    
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    }

/// <summary>
/// Returns 1 for null and 0 otherwise.
/// </summary>
public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
    
 
    /// <summary>
    /// Builds every signal and parameter, registers each under its index constant, and hooks the
    /// input handlers; FunctionMain relies on all of this being in place.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        
        _SplusNVRAM = new SplusNVRAM( this );
        
        // Each signal is created with its index and then added to the matching list under the same
        // index, so the two values must stay equal.
        ENABLE = new Crestron.Logos.SplusObjects.DigitalInput( ENABLE__DigitalInput__, this );
        m_DigitalInputList.Add( ENABLE__DigitalInput__, ENABLE );
        
        STARTAUTH = new Crestron.Logos.SplusObjects.DigitalInput( STARTAUTH__DigitalInput__, this );
        m_DigitalInputList.Add( STARTAUTH__DigitalInput__, STARTAUTH );
        
        ENABLED = new Crestron.Logos.SplusObjects.DigitalOutput( ENABLED__DigitalOutput__, this );
        m_DigitalOutputList.Add( ENABLED__DigitalOutput__, ENABLED );
        
        AUTHPENDING = new Crestron.Logos.SplusObjects.DigitalOutput( AUTHPENDING__DigitalOutput__, this );
        m_DigitalOutputList.Add( AUTHPENDING__DigitalOutput__, AUTHPENDING );
        
        AUTHSUCCESS = new Crestron.Logos.SplusObjects.DigitalOutput( AUTHSUCCESS__DigitalOutput__, this );
        m_DigitalOutputList.Add( AUTHSUCCESS__DigitalOutput__, AUTHSUCCESS );
        
        AUTHFAILURE = new Crestron.Logos.SplusObjects.DigitalOutput( AUTHFAILURE__DigitalOutput__, this );
        m_DigitalOutputList.Add( AUTHFAILURE__DigitalOutput__, AUTHFAILURE );
        
        LOCALREADY = new Crestron.Logos.SplusObjects.DigitalOutput( LOCALREADY__DigitalOutput__, this );
        m_DigitalOutputList.Add( LOCALREADY__DigitalOutput__, LOCALREADY );
        
        AUTHSTATE = new Crestron.Logos.SplusObjects.AnalogOutput( AUTHSTATE__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( AUTHSTATE__AnalogSerialOutput__, AUTHSTATE );
        
        VERIFICATION_URL = new Crestron.Logos.SplusObjects.StringOutput( VERIFICATION_URL__AnalogSerialOutput__, this );
        m_StringOutputList.Add( VERIFICATION_URL__AnalogSerialOutput__, VERIFICATION_URL );
        
        USERCODE = new Crestron.Logos.SplusObjects.StringOutput( USERCODE__AnalogSerialOutput__, this );
        m_StringOutputList.Add( USERCODE__AnalogSerialOutput__, USERCODE );
        
        POLLRATE = new Crestron.Logos.SplusObjects.UShortParameter( POLLRATE__Parameter__, this );
        m_ParameterList.Add( POLLRATE__Parameter__, POLLRATE );
        
        EMAIL = new Crestron.Logos.SplusObjects.StringParameter( EMAIL__Parameter__, this );
        m_ParameterList.Add( EMAIL__Parameter__, EMAIL );
        
        
        // Bound here so the delegate exists before FunctionMain passes it to CreateWait.
        __SPLS_TMPVAR__WAITLABEL_0___Callback = new WaitFunction( __SPLS_TMPVAR__WAITLABEL_0___CallbackFn );
        
        // The same input gets separate push and release handlers; STARTAUTH has only a push
        // handler, so its release does nothing.
        ENABLE.OnDigitalPush.Add( new InputChangeHandlerWrapper( ENABLE_OnPush_0, false ) );
        ENABLE.OnDigitalRelease.Add( new InputChangeHandlerWrapper( ENABLE_OnRelease_1, false ) );
        STARTAUTH.OnDigitalPush.Add( new InputChangeHandlerWrapper( STARTAUTH_OnPush_2, false ) );
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        // Registers the field-less structure as this module's non-volatile storage.
        NVRAM = _SplusNVRAM;
        
    }
    
    /// <summary>
    /// Creates the device object that the ENABLE and STARTAUTH handlers call; the device events
    /// themselves are subscribed through the type in FunctionMain.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        
        DEV = new JALDERA.WeldaVioDevice();
        
    }
    
    /// <summary>
    /// Passes the instance name, reference ID and string encoding to SplusObject; all setup happens
    /// in the initialize overrides and FunctionMain.
    /// </summary>
    public UserModuleClass_WELDAVIO_GATEWAY_V2 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
}

}
