/*
 * Drives one load on a lighting device from control-system inputs and turns the device's events
 * back into on/off, level and name outputs. The load is found by name: at startup the module
 * builds a name from the LOADNAME and CHANNEL parameters. Each sync event whose Name equals that
 * name supplies the device ID, poll rate, nickname and transition limits. Until a matching sync
 * arrives, ID stays empty and the on, off, query, level and transition handlers only trace and
 * return. Query and LED events for the adopted ID update the feedback outputs. A self-rearming
 * POLLTIMER wait queries the device every POLLRATE while the poll rate is nonzero, and each
 * feedback change pushes the next poll back a full period.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusObjects.CrestronIO;
using Crestron.Logos.SplusObjects.DmNvx;
using Crestron.SimplSharp.CrestronIO;
using Crestron.SimplSharpPro;
namespace UserModule_WELDAVIO_LOAD_V2
{
    /// <summary>
    /// One instance per load; the device events are static on JALDERA.WeldaVioDevice, so every
    /// instance receives every event and keeps only those whose name or ID matches its own.
    /// </summary>
    public class UserModuleClass_WELDAVIO_LOAD_V2 : SplusObject
    {
        /// <summary>
        /// Static, so it is shared by all instances; it lets only one instance at a time attach
        /// handlers to the shared static device events in FunctionMain.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        /// <summary>
        /// Index numbers that LogosSplusInitialize uses to register each signal and parameter in
        /// the base class lists; inputs, outputs and parameters are numbered separately.
        /// </summary>
        const uint LOADON__DigitalInput__ = 0;
        const uint LOADOFF__DigitalInput__ = 1;
        const uint DIMUP__DigitalInput__ = 2;
        const uint DIMDOWN__DigitalInput__ = 3;
        const uint QUERY__DigitalInput__ = 4;
        const uint LEVEL__AnalogSerialInput__ = 0;
        const uint TRANSITION__AnalogSerialInput__ = 1;
        const uint LOADON_FB__DigitalOutput__ = 0;
        const uint LOADOFF_FB__DigitalOutput__ = 1;
        const uint LEVEL_FB__AnalogSerialOutput__ = 0;
        const uint NAME__DOLLAR____AnalogSerialOutput__ = 1;
        const uint CHANNEL__Parameter__ = 10;
        const uint LOADNAME__Parameter__ = 11;
        
        Crestron.Logos.SplusObjects.DigitalInput LOADON;
        
        Crestron.Logos.SplusObjects.DigitalInput LOADOFF;
        
        Crestron.Logos.SplusObjects.DigitalInput DIMUP;
        
        Crestron.Logos.SplusObjects.DigitalInput DIMDOWN;
        
        Crestron.Logos.SplusObjects.DigitalInput QUERY;
        
        Crestron.Logos.SplusObjects.AnalogInput LEVEL;
        
        Crestron.Logos.SplusObjects.AnalogInput TRANSITION;
        
        Crestron.Logos.SplusObjects.DigitalOutput LOADON_FB;
        
        Crestron.Logos.SplusObjects.DigitalOutput LOADOFF_FB;
        
        Crestron.Logos.SplusObjects.AnalogOutput LEVEL_FB;
        
        Crestron.Logos.SplusObjects.StringOutput NAME__DOLLAR__;
        
        /// <summary>
        /// Created in LogosSimplSharpInitialize; every command names the load by passing ID as a
        /// string.
        /// </summary>
        JALDERA.WeldaVioDevice DEV;
        
        /// <summary>
        /// Taken from the matching sync event; zero turns polling off and is also the value before
        /// any sync.
        /// </summary>
        ushort POLLRATE = 0;
        
        /// <summary>
        /// Set to 1 in FunctionMain and cleared after the first matching sync has started
        /// UPDATESTATE, so the startup query and poll loop begin only once.
        /// </summary>
        ushort FIRSTRUN = 0;
        
        /// <summary>
        /// 1 while the POLLTIMER wait is being re-armed; FEEDBACKON and FEEDBACKOFF retime the wait
        /// only when it is 1.
        /// </summary>
        ushort POLLINGACTIVE = 0;
        
        /// <summary>
        /// Level that FEEDBACKON restores to LEVEL_FB. Nonzero LEVEL inputs update it, and so do
        /// query and LED events, including those reporting 0. A LEVEL input of 0 does not change
        /// it, so after LEVEL 30000 then 0, a later LOADON shows 30000 again.
        /// </summary>
        ushort LASTLEVEL = 0;
        
        /// <summary>
        /// Fade time passed to SetPower and SetLevel. Each matching sync sets it to 0 when
        /// TRANSITIONMAX is 0 and to 1 otherwise, and TRANSITION_OnChange_6 replaces it only with a
        /// value inside the limits.
        /// </summary>
        ushort TRANSITIONTIME = 0;
        
        /// <summary>
        /// Limits from the sync event that TRANSITION_OnChange_6 checks the TRANSITION input
        /// against; both are 0 until the first matching sync.
        /// </summary>
        ushort TRANSITIONMAX = 0;
        
        ushort TRANSITIONMIN = 0;
        
        /// <summary>
        /// Device ID adopted from the matching sync event; empty until then, and every handler that
        /// tests it returns early while it is empty.
        /// </summary>
        CrestronString ID;
        
        /// <summary>
        /// Name that sync events are matched against; FunctionMain builds it from LOADNAME and
        /// CHANNEL.
        /// </summary>
        CrestronString LOADNAMEID;
        
        /// <summary>
        /// 0 means the load name is used alone; any other value is appended to it after a hyphen.
        /// </summary>
        UShortParameter CHANNEL;
        
        StringParameter LOADNAME;
        /// <summary>
        /// Wraps CEvent so that Reset, Set and Wait return 1 or 0 in place of true or false.
        /// </summary>
        public class __CEvent__ : CEvent
        {
            public __CEvent__() : base() {}
            public void Close() { base.Close(); }
            
            public int Reset() { return (base.Reset() == true) ? 1 : 0;}
            
            public int Set() { return (base.Set() == true) ? 1 : 0; }
            
            public int Wait( int timeOutInMs ) { return (base.Wait( timeOutInMs ) == true) ? 1 : 0; }
            
        }
        
        /// <summary>
        /// Wraps CMutex so that WaitForMutex returns 1 or 0 in place of true or false.
        /// </summary>
        public class __CMutex__ : CMutex
        {
            public __CMutex__() : base() {}
            public void Close() { base.Close(); }
            
            public void  ReleaseMutex() { base.ReleaseMutex(); }
            
            public int  WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
            
        }
        
    /// <summary>
    /// On a LOADON rising edge, sends power on (1) with the current TRANSITIONTIME, then shows on
    /// feedback with LASTLEVEL without waiting for any device reply.
    /// </summary>
    object LOADON_OnPush_0 ( Object __EventInfo__ )
    
        { 
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            __context__.SourceCodeLine = 151;
            // ID is empty until a sync event has matched this load's name, so there is no device
            // to address yet.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (ID == "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 153;
                Trace( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 154;
                return this;
                } 
            
            __context__.SourceCodeLine = 157;
            Trace( "LOAD ON: {0}", ID ) ; 
            __context__.SourceCodeLine = 158;
            DEV . SetPower ( ID  .ToString() , (ushort)( 1 ) , (ushort)( TRANSITIONTIME )) ; 
            __context__.SourceCodeLine = 159;
            FEEDBACKON ( __context__ ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__SignalEventArg__); }
        return this;
        
    }
    
/// <summary>
/// On a LOADOFF rising edge, sends power off (0) with TRANSITIONTIME and shows off feedback with
/// level 0, leaving LASTLEVEL untouched for the next LOADON.
/// </summary>
object LOADOFF_OnPush_1 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 164;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (ID == "" ))  ) ) 
            { 
            __context__.SourceCodeLine = 166;
            Trace( "ID not recognised, please check device name: {0}", LOADNAME ) ; 
            __context__.SourceCodeLine = 167;
            return this;
            } 
        
        __context__.SourceCodeLine = 170;
        Trace( "LOAD OFF: {0}", ID ) ; 
        __context__.SourceCodeLine = 171;
        DEV . SetPower ( ID  .ToString() , (ushort)( 0 ) , (ushort)( TRANSITIONTIME )) ; 
        __context__.SourceCodeLine = 172;
        FEEDBACKOFF ( __context__ ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends DimUp with the present TRANSITION input, not TRANSITIONMAX-checked TRANSITIONTIME, and
/// without testing ID first; no feedback is changed here, so the outputs follow only later query or
/// LED events.
/// </summary>
object DIMUP_OnPush_2 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 177;
        DEV . DimUp ( ID  .ToString() , (ushort)( TRANSITION .UshortValue )) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Counterpart of DIMUP_OnPush_2: sends DimDown with the raw TRANSITION input, no ID test and no
/// feedback change.
/// </summary>
object DIMDOWN_OnPush_3 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 182;
        DEV . DimDown ( ID  .ToString() , (ushort)( TRANSITION .UshortValue )) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Asks the device for the load's state on demand, apart from the poll loop.
/// </summary>
object QUERY_OnPush_4 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 187;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (ID == "" ))  ) ) 
            { 
            __context__.SourceCodeLine = 189;
            Trace( "ID not recognised, please check device name: {0}", LOADNAME ) ; 
            __context__.SourceCodeLine = 190;
            return this;
            } 
        
        __context__.SourceCodeLine = 193;
        DEV . QueryDevice ( ID  .ToString() ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Level changes set the load's brightness; a level of 0 is sent as power off instead of as a
/// level.
/// </summary>
object LEVEL_OnChange_5 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 198;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (ID == "" ))  ) ) 
            { 
            __context__.SourceCodeLine = 200;
            Trace( "ID not recgnised, please check device name: {0}", LOADNAME ) ; 
            __context__.SourceCodeLine = 201;
            return this;
            } 
        
        __context__.SourceCodeLine = 206;
        // On this branch LEVEL_FB and LASTLEVEL are not written here; FEEDBACKOFF sets LEVEL_FB to
        // 0 and LASTLEVEL keeps the last nonzero level.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (LEVEL .UshortValue == 0 ))  ) ) 
            { 
            __context__.SourceCodeLine = 207;
            DEV . SetPower ( ID  .ToString() , (ushort)( 0 ) , (ushort)( TRANSITIONTIME )) ; 
            __context__.SourceCodeLine = 208;
            FEEDBACKOFF ( __context__ ) ; 
            __context__.SourceCodeLine = 209;
            return this;
            } 
        
        __context__.SourceCodeLine = 212;
        // LEVEL_FB and LASTLEVEL take the level and the feedback shows on, as for LOADON, since
        // the device's report of the same level is dropped as unchanged.
        DEV . SetLevel ( ID  .ToString() , (ushort)( LEVEL .UshortValue ), (ushort)( TRANSITIONTIME ) ) ; 
        __context__.SourceCodeLine = 213;
        LEVEL_FB.Value = (ushort) ( LEVEL .UshortValue ) ; 
        __context__.SourceCodeLine = 214;
        LASTLEVEL = (ushort) ( LEVEL .UshortValue ) ; 
        __context__.SourceCodeLine = 215;
        FEEDBACKON ( __context__ ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Accepts a new fade time only inside TRANSITIONMIN through TRANSITIONMAX; out-of-range values are
/// traced and the previous TRANSITIONTIME is kept. With limits 1 and 10, an input of 12 is rejected
/// and an input of 5 becomes the new TRANSITIONTIME.
/// </summary>
object TRANSITION_OnChange_6 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 219;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (ID == "" ))  ) ) 
            { 
            __context__.SourceCodeLine = 221;
            Trace( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
            __context__.SourceCodeLine = 222;
            return this;
            } 
        
        __context__.SourceCodeLine = 225;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TRANSITION .UshortValue < TRANSITIONMIN ))  ) ) 
            { 
            __context__.SourceCodeLine = 227;
            Trace( "Transition is below the minumium ({0:d}): {1:d}", TRANSITIONMIN , (ushort)TRANSITION .UshortValue ) ; 
            __context__.SourceCodeLine = 228;
            return this;
            } 
        
        __context__.SourceCodeLine = 231;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TRANSITION .UshortValue > TRANSITIONMAX ))  ) ) 
            { 
            __context__.SourceCodeLine = 233;
            Trace( "Transition is above the maximum({0:d}): {1:d}", TRANSITIONMAX , (ushort)TRANSITION .UshortValue ) ; 
            __context__.SourceCodeLine = 234;
            return this;
            } 
        
        __context__.SourceCodeLine = 237;
        TRANSITIONTIME = (ushort) ( TRANSITION .UshortValue ) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Created once in LogosSplusInitialize and passed to every CreateWait, so each poll re-arms the
/// same callback.
/// </summary>
private WaitFunction POLLTIMER_Callback;

/// <summary>
/// Runs when the POLLTIMER wait expires; removes the expired wait and calls UPDATESTATE with 0,
/// which queries again and creates the next wait, giving a repeating poll.
/// </summary>
public void POLLTIMER_CallbackFn( object stateInfo )
{
    try
    {
        Wait __LocalWait__ = (Wait)stateInfo;
        SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
        __LocalWait__.RemoveFromList();
        
            __context__.SourceCodeLine = 122;
            UPDATESTATE (  __context__ , (ushort)( 0 )) ; 
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
}

/// <summary>
/// Queries the device and, while POLLRATE is nonzero and ID is set, schedules the next poll. With
/// FIRST set to 1 and polling enabled, QueryDevice is called twice in a row: once for the first run
/// and once for the poll.
/// </summary>
private void UPDATESTATE (  SplusExecutionContext __context__, ushort FIRST ) 
    { 
    __context__.SourceCodeLine = 107;
    Trace( "Update State") ; 
    __context__.SourceCodeLine = 109;
    if ( Functions.TestForTrue  ( ( Functions.BoolToInt (FIRST == 1 ))  ) ) 
        { 
        __context__.SourceCodeLine = 111;
        Trace( "First Run:: Update State possible, checking now") ; 
        __context__.SourceCodeLine = 112;
        DEV . QueryDevice ( ID  .ToString() ) ; 
        } 
    
    __context__.SourceCodeLine = 116;
    // Both conditions are checked on every pass, so a later sync with poll rate 0 stops the loop
    // at the next expiry by clearing POLLINGACTIVE and creating no new wait.
    if ( Functions.TestForTrue  ( ( Functions.BoolToInt( !( POLLRATE == 0 ) ) & Functions.BoolToInt( ID != "" ))  ) ) 
        { 
        __context__.SourceCodeLine = 118;
        POLLINGACTIVE = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 119;
        Trace( "Update State possible, checking now") ; 
        __context__.SourceCodeLine = 120;
        DEV . QueryDevice ( ID  .ToString() ) ; 
        __context__.SourceCodeLine = 121;
        CreateWait ( "POLLTIMER" , (int)( POLLRATE ) , POLLTIMER_Callback ) ;
        } 
    
    else 
        {
        __context__.SourceCodeLine = 125;
        POLLINGACTIVE = (ushort) ( 0 ) ; 
        }
    
    
    
    }
    
/// <summary>
/// Shows the load as on with LASTLEVEL. While polling, restarts the POLLTIMER countdown so the next
/// poll comes a full POLLRATE after this change.
/// </summary>
private void FEEDBACKON (  SplusExecutionContext __context__ ) 
    { 
    __context__.SourceCodeLine = 130;
    LOADON_FB.Value = (ushort) ( 1 ) ; 
    __context__.SourceCodeLine = 131;
    LOADOFF_FB.Value = (ushort) ( 0 ) ; 
    __context__.SourceCodeLine = 132;
    LEVEL_FB.Value = (ushort) ( LASTLEVEL ) ; 
    __context__.SourceCodeLine = 133;
    if ( Functions.TestForTrue  ( ( POLLINGACTIVE)  ) ) 
        {
        __context__.SourceCodeLine = 133;
        RetimeWait( (int)( POLLRATE ), "POLLTIMER" ) ;
        }
    
    
    }
    
/// <summary>
/// Shows the load as off with level 0, keeps LASTLEVEL, and restarts the poll countdown like
/// FEEDBACKON.
/// </summary>
private void FEEDBACKOFF (  SplusExecutionContext __context__ ) 
    { 
    __context__.SourceCodeLine = 138;
    LOADON_FB.Value = (ushort) ( 0 ) ; 
    __context__.SourceCodeLine = 139;
    LOADOFF_FB.Value = (ushort) ( 1 ) ; 
    __context__.SourceCodeLine = 140;
    LEVEL_FB.Value = (ushort) ( 0 ) ; 
    __context__.SourceCodeLine = 141;
    if ( Functions.TestForTrue  ( ( POLLINGACTIVE)  ) ) 
        {
        __context__.SourceCodeLine = 141;
        RetimeWait( (int)( POLLRATE ), "POLLTIMER" ) ;
        }
    
    
    }
    
/// <summary>
/// Handles the device's sync event; only an event whose Name equals LOADNAMEID is used. It adopts
/// the ID, poll rate, nickname and transition limits. The first such event also starts the initial
/// query and poll loop.
/// </summary>
public void ONSYNCUPDATE ( object __sender__ )
    {
        JALDERA.SyncEventArgs sender = (JALDERA.SyncEventArgs)__sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 247;
        Trace( "LED_SYNC: loadname: {0}, name: {1}, id: {2}", LOADNAMEID , sender.Name , sender.ID ) ; 
        __context__.SourceCodeLine = 248;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (sender.Name == LOADNAMEID ))  ) ) 
            { 
            __context__.SourceCodeLine = 250;
            if ( Functions.TestForTrue  ( ( 1)  ) ) 
                {
                __context__.SourceCodeLine = 250;
                Trace( "onSyncEvent: {0}, ({1})", sender.Name , sender.ID ) ;
                }
            
            __context__.SourceCodeLine = 251;
            ID  .UpdateValue ( sender . ID  ) ; 
            __context__.SourceCodeLine = 252;
            POLLRATE = (ushort) ( sender.PollRate ) ; 
            __context__.SourceCodeLine = 253;
            // Replaces the built load name on NAME$ with the nickname reported by the device.
            NAME__DOLLAR__  .UpdateValue ( sender . Nickname  ) ; 
            __context__.SourceCodeLine = 255;
            TRANSITIONMAX = (ushort) ( sender.TransitionMax ) ; 
            __context__.SourceCodeLine = 256;
            TRANSITIONMIN = (ushort) ( sender.TransitionMin ) ; 
            __context__.SourceCodeLine = 258;
            // Resets the fade time on every matching sync, overwriting any value accepted earlier
            // from the TRANSITION input.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TRANSITIONMAX == 0 ))  ) ) 
                { 
                __context__.SourceCodeLine = 259;
                TRANSITIONTIME = (ushort) ( 0 ) ; 
                } 
            
            else 
                { 
                __context__.SourceCodeLine = 261;
                TRANSITIONTIME = (ushort) ( 1 ) ; 
                } 
            
            __context__.SourceCodeLine = 265;
            if ( Functions.TestForTrue  ( ( FIRSTRUN)  ) ) 
                { 
                __context__.SourceCodeLine = 267;
                // Waits a random 0 to 2000 before the first query, so many instances matched by
                // the same sync do not all query at once.
                Functions.Delay (  (int) ( Functions.Random( (ushort)( 0 ), (ushort)( 2000 ) ) ) ) ; 
                __context__.SourceCodeLine = 268;
                // FIRSTRUN is 1 here, so UPDATESTATE runs its first-run query; the flag is cleared
                // only after this call returns.
                UPDATESTATE (  __context__ , (ushort)( FIRSTRUN )) ; 
                __context__.SourceCodeLine = 269;
                FIRSTRUN = (ushort) ( 0 ) ; 
                } 
            
            } 
        
        
    }
    finally { ObjectFinallyHandler(); }
    }
    
/// <summary>
/// Handles query results; events for other IDs are ignored. The reported level is stored as
/// LASTLEVEL and drives LEVEL_FB, then a level of 0 gives off feedback and any other level gives on
/// feedback.
/// </summary>
public void ONQUERYUPDATE ( object __sender__ )
    {
        JALDERA.QueryEventArgs sender = (JALDERA.QueryEventArgs)__sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 276;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (sender.id != ID ))  ) ) 
            {
            __context__.SourceCodeLine = 276;
            return;
            }
        
        __context__.SourceCodeLine = 278;
        if ( Functions.TestForTrue  ( ( 1)  ) ) 
            {
            __context__.SourceCodeLine = 278;
            Trace( "onUpdateEvent: {0:d}, ({1})", (ushort)sender.level , sender.id ) ;
            }
        
        __context__.SourceCodeLine = 279;
        LEVEL_FB.Value = (ushort) ( sender . level ) ; 
        __context__.SourceCodeLine = 280;
        LASTLEVEL = (ushort) ( sender.level ) ; 
        __context__.SourceCodeLine = 281;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (sender.level == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 281;
            FEEDBACKOFF (  __context__  ) ;
            }
        
        else 
            {
            __context__.SourceCodeLine = 282;
            FEEDBACKON (  __context__  ) ;
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    }
    
/// <summary>
/// Handles LED events for this load's ID. The on/off state is taken from Level alone, 0 meaning
/// off, and the On field is only traced. An event whose Level equals the current LEVEL_FB is
/// dropped, so an unchanged report neither rewrites the outputs nor retimes the poll.
/// </summary>
public void ONLEDEVENT ( object __sender__ )
    {
        JALDERA.LedEventArgs sender = (JALDERA.LedEventArgs)__sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 287;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (sender.ID != ID ))  ) ) 
            {
            __context__.SourceCodeLine = 287;
            return;
            }
        
        __context__.SourceCodeLine = 289;
        if ( Functions.TestForTrue  ( ( 1)  ) ) 
            {
            __context__.SourceCodeLine = 289;
            Trace( "[{0}]onLedEvent({1}): state: {2:d}, level: {3:d} ({4:d})", this.GetSymbolInstanceName() , sender.ID , (ushort)sender.On , (ushort)sender.Level , (ushort)LEVEL_FB.Value ) ;
            }
        
        __context__.SourceCodeLine = 291;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (LEVEL_FB.Value == sender.Level ))  ) ) 
            {
            __context__.SourceCodeLine = 291;
            return;
            }
        
        __context__.SourceCodeLine = 293;
        LASTLEVEL = (ushort) ( sender.Level ) ; 
        __context__.SourceCodeLine = 294;
        LEVEL_FB.Value = (ushort) ( sender.Level ) ; 
        __context__.SourceCodeLine = 295;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (sender.Level == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 295;
            FEEDBACKOFF (  __context__  ) ;
            }
        
        else 
            {
            __context__.SourceCodeLine = 296;
            FEEDBACKON (  __context__  ) ;
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    }
    
/// <summary>
/// Startup: resets the polling flags and builds LOADNAMEID. It publishes that name on NAME$ until a
/// sync supplies a nickname. After initialization completes, it attaches the three device event
/// handlers, so no event is handled before the signals are ready.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        __context__.SourceCodeLine = 307;
        POLLINGACTIVE = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 308;
        FIRSTRUN = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 310;
        // With LOADNAME "Kitchen", CHANNEL 0 gives "Kitchen" and CHANNEL 2 gives "Kitchen-2"; this
        // must equal the Name in the device's sync event for the load to be matched.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (CHANNEL .Value == 0 ))  ) ) 
            { 
            __context__.SourceCodeLine = 311;
            MakeString ( LOADNAMEID , "{0}", LOADNAME ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 313;
            MakeString ( LOADNAMEID , "{0}-{1:d}", LOADNAME , (ushort)CHANNEL  .Value) ; 
            } 
        
        __context__.SourceCodeLine = 315;
        NAME__DOLLAR__  .UpdateValue ( LOADNAMEID  ) ; 
        __context__.SourceCodeLine = 317;
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 318;
        
        try
        {
        g_criticalSection.Enter();
        JALDERA.WeldaVioDevice.SyncEvent  += new JALDERA.WeldaVioDevice.SimplSyncEventHandler(ONSYNCUPDATE); 
        }
        finally
        {
        g_criticalSection.Leave();
        }
        
        __context__.SourceCodeLine = 319;
        
        try
        {
        g_criticalSection.Enter();
        JALDERA.WeldaVioDevice.QueryEvent  += new JALDERA.WeldaVioDevice.SimplQueryEventHandler(ONQUERYUPDATE); 
        }
        finally
        {
        g_criticalSection.Leave();
        }
        
        __context__.SourceCodeLine = 320;
        
        try
        {
        g_criticalSection.Enter();
        JALDERA.WeldaVioDevice.LedEvent  += new JALDERA.WeldaVioDevice.SimplLedEventHandler(ONLEDEVENT); 
        }
        finally
        {
        g_criticalSection.Leave();
        }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    return __obj__;
    }
    
/// <summary>
/// Returns 1 when obj is null and 0 otherwise.
/// </summary>
public int IsNull( object obj ) 
    { 
    return (obj == null) ? 1 : 0;
    } 

 
/// <summary>
/// Creates the 64-character ASCII strings ID and LOADNAMEID, registers every input, output and
/// parameter under its index constant, and attaches the push and change handlers. Rising edges
/// alone act on the digital inputs.
/// </summary>
public override void LogosSplusInitialize()
{
    _SplusNVRAM = new SplusNVRAM( this );
    ID  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 64, this );
    LOADNAMEID  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 64, this );
    
    LOADON = new Crestron.Logos.SplusObjects.DigitalInput( LOADON__DigitalInput__, this );
    m_DigitalInputList.Add( LOADON__DigitalInput__, LOADON );
    
    LOADOFF = new Crestron.Logos.SplusObjects.DigitalInput( LOADOFF__DigitalInput__, this );
    m_DigitalInputList.Add( LOADOFF__DigitalInput__, LOADOFF );
    
    DIMUP = new Crestron.Logos.SplusObjects.DigitalInput( DIMUP__DigitalInput__, this );
    m_DigitalInputList.Add( DIMUP__DigitalInput__, DIMUP );
    
    DIMDOWN = new Crestron.Logos.SplusObjects.DigitalInput( DIMDOWN__DigitalInput__, this );
    m_DigitalInputList.Add( DIMDOWN__DigitalInput__, DIMDOWN );
    
    QUERY = new Crestron.Logos.SplusObjects.DigitalInput( QUERY__DigitalInput__, this );
    m_DigitalInputList.Add( QUERY__DigitalInput__, QUERY );
    
    LOADON_FB = new Crestron.Logos.SplusObjects.DigitalOutput( LOADON_FB__DigitalOutput__, this );
    m_DigitalOutputList.Add( LOADON_FB__DigitalOutput__, LOADON_FB );
    
    LOADOFF_FB = new Crestron.Logos.SplusObjects.DigitalOutput( LOADOFF_FB__DigitalOutput__, this );
    m_DigitalOutputList.Add( LOADOFF_FB__DigitalOutput__, LOADOFF_FB );
    
    LEVEL = new Crestron.Logos.SplusObjects.AnalogInput( LEVEL__AnalogSerialInput__, this );
    m_AnalogInputList.Add( LEVEL__AnalogSerialInput__, LEVEL );
    
    TRANSITION = new Crestron.Logos.SplusObjects.AnalogInput( TRANSITION__AnalogSerialInput__, this );
    m_AnalogInputList.Add( TRANSITION__AnalogSerialInput__, TRANSITION );
    
    LEVEL_FB = new Crestron.Logos.SplusObjects.AnalogOutput( LEVEL_FB__AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( LEVEL_FB__AnalogSerialOutput__, LEVEL_FB );
    
    NAME__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( NAME__DOLLAR____AnalogSerialOutput__, this );
    m_StringOutputList.Add( NAME__DOLLAR____AnalogSerialOutput__, NAME__DOLLAR__ );
    
    CHANNEL = new UShortParameter( CHANNEL__Parameter__, this );
    m_ParameterList.Add( CHANNEL__Parameter__, CHANNEL );
    
    LOADNAME = new StringParameter( LOADNAME__Parameter__, this );
    m_ParameterList.Add( LOADNAME__Parameter__, LOADNAME );
    
    
    POLLTIMER_Callback = new WaitFunction( POLLTIMER_CallbackFn );
    
    LOADON.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOADON_OnPush_0, false ) );
    LOADOFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOADOFF_OnPush_1, false ) );
    DIMUP.OnDigitalPush.Add( new InputChangeHandlerWrapper( DIMUP_OnPush_2, false ) );
    DIMDOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( DIMDOWN_OnPush_3, false ) );
    QUERY.OnDigitalPush.Add( new InputChangeHandlerWrapper( QUERY_OnPush_4, false ) );
    LEVEL.OnAnalogChange.Add( new InputChangeHandlerWrapper( LEVEL_OnChange_5, false ) );
    TRANSITION.OnAnalogChange.Add( new InputChangeHandlerWrapper( TRANSITION_OnChange_6, false ) );
    
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

/// <summary>
/// Creates the device object used for every command.
/// </summary>
public override void LogosSimplSharpInitialize()
{
    DEV  = new JALDERA.WeldaVioDevice();
    
    
}

/// <summary>
/// Passes the instance name, reference ID and string encoding to SplusObject.
/// </summary>
public UserModuleClass_WELDAVIO_LOAD_V2 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}



SplusNVRAM _SplusNVRAM = null;

/// <summary>
/// Holds no fields, so nothing in this module is kept in nonvolatile memory.
/// </summary>
[SplusStructAttribute(-1, true, false)]
public class SplusNVRAM : SplusStructureBase
{

    public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
    
    
}

}

}
