/*
 * Connects one light, found by name, to the control logic's signals. It turns input pushes and
 * level changes into commands on a WeldaVioDevice, and turns that library's static sync, query, RGB
 * and temperature events back into feedback outputs. FunctionMain builds the match key from
 * LOADNAME and CHANNEL and subscribes to the events. The first sync whose name matches supplies
 * the device ID, poll rate and limits, then starts a polling loop. Until that sync arrives, ID is
 * empty and most inputs are traced and ignored. LASTLEVEL, POLLINGACTIVE and TRANSITIONTIME are
 * shared by the input handlers, the event handlers and the poll timer.
 */
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;

namespace UserModule_WELDAVIO_RGB_V2
{
    /// <summary>
    /// One instance per module placed in the program; each instance keeps its own ID, limits and
    /// polling state, while the device library's events are static and reach every instance.
    /// </summary>
    public class UserModuleClass_WELDAVIO_RGB_V2 : SplusObject
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this module; it serializes the +=
        /// subscriptions to the static WeldaVioDevice events in FunctionMain.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        /// <summary>
        /// Declares no fields, so nothing is kept in non-volatile memory; an instance is still
        /// created and assigned to NVRAM in LogosSplusInitialize.
        /// </summary>
        [SplusStruct(-1, true, false)]
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        }
        
        
        /// <summary>
        /// Wraps CEvent so each bool result comes back as 1 or 0, the integer truth values the rest
        /// of the module tests with Functions.TestForTrue.
        /// </summary>
        public class __CEvent__ : CEvent
        {
            public __CEvent__() : base() {}
            public void Close() { base.Close(); }
            
            public int Reset() { return (base.Reset() ? 1 : 0); }
            
            public int Set() { return (base.Set() ? 1 : 0); }
            public int Wait( int timeOutInMs ) { return (base.Wait( timeOutInMs ) ? 1 : 0); }
        }
        
        /// <summary>
        /// Same bool-to-int wrapping as __CEvent__, for CMutex.
        /// </summary>
        public class __CMutex__ : CMutex
        {
            public __CMutex__() : base() {}
            public void Close() { base.Close(); }
            
            public void ReleaseMutex() { base.ReleaseMutex(); }
            
            public int WaitForMutex() { return (base.WaitForMutex() ? 1 : 0); }
        }

        #region Digital Inputs
        
        /// <summary>
        /// Digital input indices, used as keys when the signals are registered in
        /// m_DigitalInputList; each value fixes the input's position on the module.
        /// </summary>
        const uint LOADON__DigitalInput__ = 0;
        
        const uint LOADOFF__DigitalInput__ = 1;
        
        const uint DIMUP__DigitalInput__ = 2;
        
        const uint DIMDOWN__DigitalInput__ = 3;
        
        const uint QUERY__DigitalInput__ = 4;
        
        #endregion
        
        
        
        #region Analog Inputs
        
        /// <summary>
        /// Analog input indices; they form a separate numbering from the digital inputs, so both
        /// sets start at 0.
        /// </summary>
        const uint LEVEL__AnalogSerialInput__ = 0;
        
        const uint TRANSITION__AnalogSerialInput__ = 1;
        
        const uint COLOR_TEMPERATURE__AnalogSerialInput__ = 2;
        
        const uint RED__AnalogSerialInput__ = 3;
        
        const uint GREEN__AnalogSerialInput__ = 4;
        
        const uint BLUE__AnalogSerialInput__ = 5;
        
        #endregion
        
        
        
        #region Digital Outputs
        
        /// <summary>
        /// Digital output indices; LOADON_FB and LOADOFF_FB are always driven as an opposite pair,
        /// and so are RGB_MODE and TEMPERATURE_MODE.
        /// </summary>
        const uint LOADON_FB__DigitalOutput__ = 0;
        
        const uint LOADOFF_FB__DigitalOutput__ = 1;
        
        const uint RGB_MODE__DigitalOutput__ = 2;
        
        const uint TEMPERATURE_MODE__DigitalOutput__ = 3;
        
        #endregion
        
        
        
        #region Analog/Serial Outputs
        
        /// <summary>
        /// Analog and string outputs share one index range, which is why NAME$ takes index 5 after
        /// the four numeric feedbacks.
        /// </summary>
        const uint LEVEL_FB__AnalogSerialOutput__ = 0;
        
        const uint COLOR_TEMPERATURE_FB__AnalogSerialOutput__ = 1;
        
        const uint RED_FB__AnalogSerialOutput__ = 2;
        
        const uint GREEN_FB__AnalogSerialOutput__ = 3;
        
        const uint BLUE_FB__AnalogSerialOutput__ = 4;
        
        const uint NAME__DOLLAR____AnalogSerialOutput__ = 5;
        
        #endregion
        
        
        
        #region Parameters
        
        /// <summary>
        /// Parameter indices start at 10 rather than 0 and are the keys in m_ParameterList.
        /// </summary>
        const uint CHANNEL__Parameter__ = 10;
        
        const uint LOADNAME__Parameter__ = 11;
        
        #endregion
        
        
        
        /// <summary>
        /// Signal objects created and registered in LogosSplusInitialize; the handlers read the
        /// inputs and write the outputs through these fields.
        /// </summary>
        DigitalInput LOADON;
        DigitalInput LOADOFF;
        DigitalInput DIMUP;
        DigitalInput DIMDOWN;
        DigitalInput QUERY;
        AnalogInput LEVEL;
        AnalogInput TRANSITION;
        AnalogInput COLOR_TEMPERATURE;
        AnalogInput RED;
        AnalogInput GREEN;
        AnalogInput BLUE;
        DigitalOutput LOADON_FB;
        DigitalOutput LOADOFF_FB;
        DigitalOutput RGB_MODE;
        DigitalOutput TEMPERATURE_MODE;
        AnalogOutput LEVEL_FB;
        AnalogOutput COLOR_TEMPERATURE_FB;
        AnalogOutput RED_FB;
        AnalogOutput GREEN_FB;
        AnalogOutput BLUE_FB;
        StringOutput NAME__DOLLAR__;
        UShortParameter CHANNEL;
        StringParameter LOADNAME;
        
        /// <summary>
        /// One step of the polling loop. When ID is known, it marks polling active, sends a query
        /// and schedules the POLLTIMER wait, whose callback calls this method again, so the loop
        /// keeps itself going. When ID is empty, no wait is scheduled and the loop ends with
        /// POLLINGACTIVE at 0.
        /// </summary>
        private void UPDATESTATE ( SplusExecutionContext __context__ ) 
            { 
            
            __context__.SourceCodeLine = 110;
            Trace ( "Update State") ; 
            __context__.SourceCodeLine = 112;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  !=  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 114;
                POLLINGACTIVE = (ushort) ( 1 ) ; 
                __context__.SourceCodeLine = 115;
                Trace ( "Update State possible, checking now") ; 
                __context__.SourceCodeLine = 116;
                DEV . QueryDevice ( ID  .ToString() ) ; 
                __context__.SourceCodeLine = 117;
                // Only this call creates the POLLTIMER wait; FEEDBACKON and FEEDBACKOFF only
                // retime it, and they do so only while POLLINGACTIVE is 1.
                CreateWait ( "POLLTIMER" , POLLRATE , POLLTIMER_Callback ) ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 121;
                POLLINGACTIVE = (ushort) ( 0 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Runs when POLLTIMER expires. It takes the context from the Wait and removes that
        /// finished Wait from the module's list before UPDATESTATE creates the next one under the
        /// same name.
        /// </summary>
        public void POLLTIMER_CallbackFn ( object stateInfo )
        {
            try
            {
            Wait __LocalWait__ = (Wait)stateInfo;
            SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
            __LocalWait__.RemoveFromList();
            
            __context__.SourceCodeLine = 118;
            UPDATESTATE (  __context__ ) ; 
            
            }
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(); }
            
        }
        
    /// <summary>
    /// Zeroes only the red, green and blue feedback outputs; nothing is sent to the device.
    /// </summary>
    private void CLEARRGB ( SplusExecutionContext __context__ ) 
        { 
        
        __context__.SourceCodeLine = 126;
        RED_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 127;
        GREEN_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 128;
        BLUE_FB  .Value = (ushort) ( 0 ) ; 
        
        }
        
    /// <summary>
    /// Shows the load as on and republishes LASTLEVEL, so every caller sets LASTLEVEL first.
    /// Retiming POLLTIMER pushes the next poll a full POLLRATE past this state change.
    /// </summary>
    private void FEEDBACKON ( SplusExecutionContext __context__ ) 
        { 
        
        __context__.SourceCodeLine = 133;
        LOADON_FB  .Value = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 134;
        LOADOFF_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 135;
        LEVEL_FB  .Value = (ushort) ( LASTLEVEL ) ; 
        __context__.SourceCodeLine = 136;
        if ( Functions.TestForTrue  ( ( POLLINGACTIVE)  ) ) 
            {
            __context__.SourceCodeLine = 136;
            RetimeWait ( (int)( POLLRATE ) , "POLLTIMER" ) ; 
            }
        
        }
        
    /// <summary>
    /// Shows the load as off and forces LEVEL_FB to 0 but leaves LASTLEVEL alone. For example, with
    /// LASTLEVEL at 40, an off shows level 0, and a later LOADON calls FEEDBACKON, which shows 40
    /// again.
    /// </summary>
    private void FEEDBACKOFF ( SplusExecutionContext __context__ ) 
        { 
        
        __context__.SourceCodeLine = 141;
        LOADON_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 142;
        LOADOFF_FB  .Value = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 143;
        LEVEL_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 144;
        if ( Functions.TestForTrue  ( ( POLLINGACTIVE)  ) ) 
            {
            __context__.SourceCodeLine = 144;
            RetimeWait ( (int)( POLLRATE ) , "POLLTIMER" ) ; 
            }
        
        }
        
    /// <summary>
    /// Sends power on with the current TRANSITIONTIME and sets the on feedback at once, without
    /// waiting for a reply; a later query or LED event overwrites it with the device's reported
    /// state.
    /// </summary>
    object LOADON_OnPush_0 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 153;
            // ID stays empty until ONSYNCUPDATE finds a device whose name matches LOADNAMEID, so
            // commands before that are traced and dropped.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 155;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 156;
                return this;
                } 
            
            __context__.SourceCodeLine = 159;
            Trace ( "LOAD ON: {0}", ID ) ; 
            __context__.SourceCodeLine = 160;
            DEV . SetPower ( ID  .ToString(), (ushort)( 1 ), (ushort)( TRANSITIONTIME )) ; 
            __context__.SourceCodeLine = 161;
            FEEDBACKON ( __context__ ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Mirror of LOADON with power 0. FEEDBACKOFF shows level 0 but keeps LASTLEVEL for the next on.
/// </summary>
object LOADOFF_OnPush_1 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 166;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 168;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 169;
                return this;
                } 
            
            __context__.SourceCodeLine = 172;
            Trace ( "LOAD OFF: {0}", ID ) ; 
            __context__.SourceCodeLine = 173;
            DEV . SetPower ( ID  .ToString(), (ushort)( 0 ), (ushort)( TRANSITIONTIME )) ; 
            __context__.SourceCodeLine = 174;
            FEEDBACKOFF ( __context__ ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Starts a dim-up ramp using TRANSITIONTIME; the ramp runs until the release handler sends
/// DimStop.
/// </summary>
object DIMUP_OnPush_2 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 179;
            DEV . DimUp ( ID  .ToString(), (ushort)( TRANSITIONTIME )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Starts a dim-down ramp. Its release is wired to the same DimStop handler as DIMUP.
/// </summary>
object DIMDOWN_OnPush_3 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 184;
            DEV . DimDown ( ID  .ToString(), (ushort)( TRANSITIONTIME )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Registered for the release of both DIMUP and DIMDOWN, so releasing either one stops the ramp.
/// </summary>
object DIMUP_OnRelease_4 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 189;
            DEV . DimStop ( ID  .ToString()) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Sends a single query on demand. The reply arrives through ONQUERYUPDATE, and the POLLTIMER
/// schedule is not touched.
/// </summary>
object QUERY_OnPush_5 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 194;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 196;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 197;
                return this;
                } 
            
            __context__.SourceCodeLine = 200;
            DEV . QueryDevice ( ID  .ToString()) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Sends the new level and updates LEVEL_FB and LASTLEVEL before choosing the feedback, so
/// FEEDBACKON republishes the same value. For example, LEVEL 0 sends SetLevel 0, stores LASTLEVEL 0
/// and takes the FEEDBACKOFF path.
/// </summary>
object LEVEL_OnChange_6 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 205;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 207;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 208;
                return this;
                } 
            
            __context__.SourceCodeLine = 211;
            DEV . SetLevel ( ID  .ToString(), (ushort)( LEVEL  .UshortValue ), (ushort)( TRANSITIONTIME )) ; 
            __context__.SourceCodeLine = 212;
            LEVEL_FB  .Value = (ushort) ( LEVEL  .UshortValue ) ; 
            __context__.SourceCodeLine = 213;
            LASTLEVEL = (ushort) ( LEVEL  .UshortValue ) ; 
            __context__.SourceCodeLine = 214;
            // Any level above 0 counts as on, so LEVEL 1 shows on with level 1.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( LEVEL  .UshortValue > 0 ))  ) ) 
                {
                __context__.SourceCodeLine = 214;
                FEEDBACKON ( __context__ ) ; 
                }
            
            else 
                {
                __context__.SourceCodeLine = 215;
                FEEDBACKOFF ( __context__ ) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Stores the fade time for later commands and sends nothing to the device. Values outside
/// TRANSITIONMIN..TRANSITIONMAX, bounds included, are traced and leave the previous TRANSITIONTIME
/// in place.
/// </summary>
object TRANSITION_OnChange_7 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 220;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 222;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 223;
                return this;
                } 
            
            __context__.SourceCodeLine = 226;
            // The limits come from the last sync. If TRANSITIONMAX is 0, any value above 0 is
            // rejected here.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( TRANSITION  .UshortValue < TRANSITIONMIN ))  ) ) 
                { 
                __context__.SourceCodeLine = 228;
                Trace ( "Transition is below the minumium ({0:d}): {1:d}", TRANSITIONMIN, TRANSITION  .UshortValue ) ; 
                __context__.SourceCodeLine = 229;
                return this;
                } 
            
            __context__.SourceCodeLine = 232;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( TRANSITION  .UshortValue > TRANSITIONMAX ))  ) ) 
                { 
                __context__.SourceCodeLine = 234;
                Trace ( "Transition is above the maximum({0:d}): {1:d}", TRANSITIONMAX, TRANSITION  .UshortValue ) ; 
                __context__.SourceCodeLine = 235;
                return this;
                } 
            
            __context__.SourceCodeLine = 238;
            // Each sync resets this to 0 or 1, so a value stored here lasts only until the next
            // matching sync.
            TRANSITIONTIME = (ushort) ( TRANSITION  .UshortValue ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Checks the value against TEMPERATUREMIN..TEMPERATUREMAX, bounds included, then clears the RGB
/// feedback and echoes the temperature before sending it. The mode outputs are left for
/// ONTEMPERATUREEVENT to switch.
/// </summary>
object COLOR_TEMPERATURE_OnChange_8 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 243;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 245;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 246;
                return this;
                } 
            
            __context__.SourceCodeLine = 249;
            // Both limits are 0 until the first sync, but that case has already returned on the
            // empty-ID guard.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( COLOR_TEMPERATURE  .UshortValue < TEMPERATUREMIN ))  ) ) 
                { 
                __context__.SourceCodeLine = 251;
                Trace ( "Color Temperature is below the minumium ({0:d}): {1:d}", TEMPERATUREMIN, COLOR_TEMPERATURE  .UshortValue ) ; 
                __context__.SourceCodeLine = 252;
                return this;
                } 
            
            __context__.SourceCodeLine = 255;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( COLOR_TEMPERATURE  .UshortValue > TEMPERATUREMAX ))  ) ) 
                { 
                __context__.SourceCodeLine = 257;
                Trace ( "Color Temperature is above the maximum({0:d}): {1:d}", TEMPERATUREMAX, COLOR_TEMPERATURE  .UshortValue ) ; 
                __context__.SourceCodeLine = 258;
                return this;
                } 
            
            __context__.SourceCodeLine = 261;
            CLEARRGB ( __context__ ) ; 
            __context__.SourceCodeLine = 262;
            COLOR_TEMPERATURE_FB  .Value = (ushort) ( COLOR_TEMPERATURE  .UshortValue ) ; 
            __context__.SourceCodeLine = 263;
            // Unlike the level and colour commands, this call passes no TRANSITIONTIME.
            DEV . SetTemperature ( ID  .ToString(), (ushort)( COLOR_TEMPERATURE  .UshortValue )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Sends the one channel named "red" with the current fade time. The raw analog value is passed
/// through, and RED_FB changes only when ONLEDEVENT reports the device's colour.
/// </summary>
object RED_OnChange_9 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 267;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 269;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 270;
                return this;
                } 
            
            __context__.SourceCodeLine = 273;
            DEV . SetColor ( ID  .ToString(), "red", (ushort)( TRANSITIONTIME ), (ushort)( RED  .UshortValue )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Same as RED for the channel named "green"; GREEN_FB is left for ONLEDEVENT.
/// </summary>
object GREEN_OnChange_10 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 277;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 279;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 280;
                return this;
                } 
            
            __context__.SourceCodeLine = 283;
            DEV . SetColor ( ID  .ToString(), "green", (ushort)( TRANSITIONTIME ), (ushort)( GREEN  .UshortValue )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Same as RED for the channel named "blue"; BLUE_FB is left for ONLEDEVENT.
/// </summary>
object BLUE_OnChange_11 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __eInfo__ = (SignalEventArgs) __EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__EventInfo__);
            __context__.SourceCodeLine = 287;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ID  ==  "" ))  ) ) 
                { 
                __context__.SourceCodeLine = 289;
                Trace ( "ID not recognosed, please check device name: {0}", LOADNAME ) ; 
                __context__.SourceCodeLine = 290;
                return this;
                } 
            
            __context__.SourceCodeLine = 293;
            DEV . SetColor ( ID  .ToString(), "blue", (ushort)( TRANSITIONTIME ), (ushort)( BLUE  .UshortValue )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
        
    }
    
/// <summary>
/// Handles the library-wide sync event, which every instance receives. Only an event whose Name
/// equals LOADNAMEID is used. It copies the device ID, poll rate, nickname and limits, and on the
/// first match only it starts the polling loop.
/// </summary>
public void ONSYNCUPDATE ( object __sender__ )
    {
    
    JALDERA.SyncEventArgs __e__ = (JALDERA.SyncEventArgs)__sender__;
    SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
    try
    {
        __context__.SourceCodeLine = 303;
        // LOADNAMEID is built in FunctionMain, for example "Kitchen-2", so a device named just
        // "Kitchen" does not match a module with CHANNEL 2.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__.Name  ==  LOADNAMEID ))  ) ) 
            {
            __context__.SourceCodeLine = 305;
            // The condition is the constant 1, so the trace always runs.
            if ( Functions.TestForTrue  ( ( 1)  ) ) 
                {
                __context__.SourceCodeLine = 305;
                Trace ( "onSyncEvent: {0}, ({1})", __e__ .Name , __e__ .ID ) ; 
                }
            
            __context__.SourceCodeLine = 306;
            // Setting ID here enables every guarded input handler and the polling loop from this
            // point on.
            ID  .UpdateValue ( __e__ . ID  ) ; 
            __context__.SourceCodeLine = 307;
            POLLRATE = (ushort) ( __e__ . PollRate  ) ; 
            __context__.SourceCodeLine = 308;
            NAME__DOLLAR__  .UpdateValue ( __e__ . Nickname  ) ; 
            __context__.SourceCodeLine = 310;
            TEMPERATUREMAX = (ushort) ( __e__ . TemperatureMax  ) ; 
            __context__.SourceCodeLine = 311;
            TEMPERATUREMIN = (ushort) ( __e__ . TemperatureMin  ) ; 
            __context__.SourceCodeLine = 312;
            TRANSITIONMAX = (ushort) ( __e__ . TransitionMax  ) ; 
            __context__.SourceCodeLine = 313;
            TRANSITIONMIN = (ushort) ( __e__ . TransitionMin  ) ; 
            __context__.SourceCodeLine = 315;
            // Picks the default fade each sync, overwriting any value set through TRANSITION. For
            // example, TransitionMax 0 gives 0 and TransitionMax 50 gives 1.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( TRANSITIONMAX == 0 ))  ) ) 
                {
                __context__.SourceCodeLine = 316;
                TRANSITIONTIME = (ushort) ( 0 ) ; 
                }
            
            else 
                {
                __context__.SourceCodeLine = 318;
                TRANSITIONTIME = (ushort) ( 1 ) ; 
                }
            
            __context__.SourceCodeLine = 321;
            // FIRSTRUN is cleared only after the delay, and later matching syncs only refresh the
            // copied values, so they do not start a second polling loop.
            if ( Functions.TestForTrue  ( ( FIRSTRUN)  ) ) 
                { 
                __context__.SourceCodeLine = 323;
                // Functions.Random picks a value from 0 to 2000 as the delay, which staggers the
                // first query across instances that sync at the same time.
                Functions.Delay (  (int) ( Functions.Random( (ushort) ( 0 ), (ushort) ( 2000 ) ) )) ; 
                __context__.SourceCodeLine = 324;
                FIRSTRUN = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 325;
                UPDATESTATE (  __context__ ) ; 
                }
            
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    
    }
    
/// <summary>
/// Handles the static query-reply event. Replies for other IDs are ignored, and the reported level
/// decides both the level feedback and the on or off state.
/// </summary>
public void ONQUERYUPDATE ( object __sender__ )
    {
    
    JALDERA.QueryEventArgs __e__ = (JALDERA.QueryEventArgs)__sender__;
    SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
    try
    {
        __context__.SourceCodeLine = 332;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__.id  !=  ID ))  ) ) 
            {
            __context__.SourceCodeLine = 332;
            return;
            }
        
        __context__.SourceCodeLine = 334;
        if ( Functions.TestForTrue  ( ( 1)  ) ) 
            {
            __context__.SourceCodeLine = 334;
            Trace ( "onUpdateEvent: {0:d}, ({1})", __e__ .level , __e__ .id ) ; 
            }
        
        __context__.SourceCodeLine = 335;
        LEVEL_FB  .Value = (ushort) ( __e__ . level  ) ; 
        __context__.SourceCodeLine = 336;
        // LASTLEVEL is stored before FEEDBACKON, which republishes it as LEVEL_FB.
        LASTLEVEL = (ushort) ( __e__ . level  ) ; 
        __context__.SourceCodeLine = 337;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__ . level == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 337;
            FEEDBACKOFF ( __context__ ) ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 338;
            FEEDBACKON ( __context__ ) ; 
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    
    }
    
/// <summary>
/// Handles RGB state reports for this ID. It copies the colours, clears the temperature feedback
/// and sets RGB_MODE as the single active mode. On or off follows the On flag, not the level. For
/// example, Level 60 with On 0 stores LASTLEVEL 60, and FEEDBACKOFF then sets LEVEL_FB to 0.
/// </summary>
public void ONLEDEVENT ( object __sender__ )
    {
    
    JALDERA.RGBLedEventArgs __e__ = (JALDERA.RGBLedEventArgs)__sender__;
    SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
    try
    {
        __context__.SourceCodeLine = 344;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__.ID  !=  ID ))  ) ) 
            {
            __context__.SourceCodeLine = 344;
            return;
            }
        
        __context__.SourceCodeLine = 346;
        if ( Functions.TestForTrue  ( ( 1)  ) ) 
            {
            __context__.SourceCodeLine = 346;
            Trace ( "onRGBLedEvent ({0}): state: {1:d}, level: {2:d}", LOADNAMEID , __e__ .On , __e__ .Level  ) ; 
            }
        
        __context__.SourceCodeLine = 348;
        RED_FB  .Value = (ushort) ( __e__ . Red  ) ; 
        __context__.SourceCodeLine = 349;
        GREEN_FB  .Value = (ushort) ( __e__ . Green  ) ; 
        __context__.SourceCodeLine = 350;
        BLUE_FB  .Value = (ushort) ( __e__ . Blue  ) ; 
        __context__.SourceCodeLine = 352;
        // The temperature feedback is zeroed so that it and the RGB feedback are never both
        // non-zero at once.
        COLOR_TEMPERATURE_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 354;
        TEMPERATURE_MODE  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 355;
        RGB_MODE  .Value = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 357;
        LASTLEVEL = (ushort) ( __e__ . Level  ) ; 
        __context__.SourceCodeLine = 358;
        LEVEL_FB  .Value = (ushort) ( __e__ . Level  ) ; 
        __context__.SourceCodeLine = 359;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__ . On == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 359;
            FEEDBACKOFF ( __context__ ) ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 360;
            FEEDBACKON ( __context__ ) ; 
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    
    }
    
/// <summary>
/// Temperature-mode counterpart of ONLEDEVENT. It zeroes the RGB feedback, sets TEMPERATURE_MODE,
/// reports the temperature, and uses the same On-flag logic for level and state.
/// </summary>
public void ONTEMPERATUREEVENT ( object __sender__ )
    {
    
    JALDERA.TemperatureLedEventArgs __e__ = (JALDERA.TemperatureLedEventArgs)__sender__;
    SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
    try
    {
        __context__.SourceCodeLine = 366;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__.ID  !=  ID ))  ) ) 
            {
            __context__.SourceCodeLine = 366;
            return;
            }
        
        __context__.SourceCodeLine = 368;
        if ( Functions.TestForTrue  ( ( 1)  ) ) 
            {
            __context__.SourceCodeLine = 368;
            Trace ( "onTemperatureLedEvent ({0}): state: {1:d}, level: {2:d}, temp: {3:d}", LOADNAMEID , __e__ .On , __e__ .Level , __e__ .Temperature ) ; 
            }
        
        __context__.SourceCodeLine = 370;
        RED_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 371;
        GREEN_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 372;
        BLUE_FB  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 374;
        RGB_MODE  .Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 375;
        TEMPERATURE_MODE  .Value = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 377;
        COLOR_TEMPERATURE_FB  .Value = (ushort) ( __e__ . Temperature  ) ; 
        __context__.SourceCodeLine = 379;
        LASTLEVEL = (ushort) ( __e__ . Level  ) ; 
        __context__.SourceCodeLine = 380;
        LEVEL_FB  .Value = (ushort) ( __e__ . Level  ) ; 
        __context__.SourceCodeLine = 381;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( __e__ . On == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 381;
            FEEDBACKOFF ( __context__ ) ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 382;
            FEEDBACKON ( __context__ ) ; 
            }
        
        
    }
    finally { ObjectFinallyHandler(); }
    
    }
    
/// <summary>
/// Startup. It clears the polling flags, builds the name used to match syncs, publishes that name
/// until a sync brings the nickname, and subscribes to the four static device events after
/// WaitForInitializationComplete returns.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
        try
        {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        __context__.SourceCodeLine = 394;
        POLLINGACTIVE = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 395;
        FIRSTRUN = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 397;
        // CHANNEL 0 means the name alone. Otherwise the channel is appended, so LOADNAME "Kitchen"
        // with CHANNEL 2 gives "Kitchen-2".
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( CHANNEL  .Value == 0 ))  ) ) 
            {
            __context__.SourceCodeLine = 398;
            MakeString ( LOADNAMEID , "{0}", LOADNAME ) ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 400;
            MakeString ( LOADNAMEID , "{0}-{1:d}", LOADNAME , CHANNEL  .Value ) ; 
            }
        
        __context__.SourceCodeLine = 402;
        NAME__DOLLAR__  .UpdateValue ( LOADNAMEID  ) ; 
        __context__.SourceCodeLine = 403;
        // Starts at 0 and stays there until a matching sync sets 0 or 1.
        TRANSITIONTIME = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 405;
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 406;
        // The events are static on WeldaVioDevice, so every instance adds its handler to the same
        // invocation list, one at a time under the shared lock.
        g_criticalSection.Enter(); try 
            { 
            JALDERA.WeldaVioDevice.SyncEvent  += new JALDERA.WeldaVioDevice.SimplSyncEventHandler(ONSYNCUPDATE); 
            } 
        finally 
            { 
            g_criticalSection.Leave(); 
            }
            
        __context__.SourceCodeLine = 407;
        g_criticalSection.Enter(); try 
            { 
            JALDERA.WeldaVioDevice.QueryEvent  += new JALDERA.WeldaVioDevice.SimplQueryEventHandler(ONQUERYUPDATE); 
            } 
        finally 
            { 
            g_criticalSection.Leave(); 
            }
            
        __context__.SourceCodeLine = 408;
        g_criticalSection.Enter(); try 
            { 
            JALDERA.WeldaVioDevice.RGBLedEvent  += new JALDERA.WeldaVioDevice.SimplRGBLedEventHandler(ONLEDEVENT); 
            } 
        finally 
            { 
            g_criticalSection.Leave(); 
            }
            
        __context__.SourceCodeLine = 409;
        g_criticalSection.Enter(); try 
            { 
            JALDERA.WeldaVioDevice.TemperatureLedEvent  += new JALDERA.WeldaVioDevice.SimpTemperatureLedEventHandler(ONTEMPERATUREEVENT); 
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
    /// Creates the ID and name strings, each 64 ASCII characters, creates each signal and registers
    /// it in the framework's lists by its index constant, creates the poll callback, and attaches
    /// the input handlers.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        
        _SplusNVRAM = new SplusNVRAM( this );
        
        ID  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 64, this );
        LOADNAMEID  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 64, this );
        
        LOADON = new DigitalInput( LOADON__DigitalInput__, this );
        m_DigitalInputList.Add( LOADON__DigitalInput__, LOADON );
        
        LOADOFF = new DigitalInput( LOADOFF__DigitalInput__, this );
        m_DigitalInputList.Add( LOADOFF__DigitalInput__, LOADOFF );
        
        DIMUP = new DigitalInput( DIMUP__DigitalInput__, this );
        m_DigitalInputList.Add( DIMUP__DigitalInput__, DIMUP );
        
        DIMDOWN = new DigitalInput( DIMDOWN__DigitalInput__, this );
        m_DigitalInputList.Add( DIMDOWN__DigitalInput__, DIMDOWN );
        
        QUERY = new DigitalInput( QUERY__DigitalInput__, this );
        m_DigitalInputList.Add( QUERY__DigitalInput__, QUERY );
        
        LOADON_FB = new DigitalOutput( LOADON_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( LOADON_FB__DigitalOutput__, LOADON_FB );
        
        LOADOFF_FB = new DigitalOutput( LOADOFF_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( LOADOFF_FB__DigitalOutput__, LOADOFF_FB );
        
        RGB_MODE = new DigitalOutput( RGB_MODE__DigitalOutput__, this );
        m_DigitalOutputList.Add( RGB_MODE__DigitalOutput__, RGB_MODE );
        
        TEMPERATURE_MODE = new DigitalOutput( TEMPERATURE_MODE__DigitalOutput__, this );
        m_DigitalOutputList.Add( TEMPERATURE_MODE__DigitalOutput__, TEMPERATURE_MODE );
        
        LEVEL = new AnalogInput( LEVEL__AnalogSerialInput__, this );
        m_AnalogInputList.Add( LEVEL__AnalogSerialInput__, LEVEL );
        
        TRANSITION = new AnalogInput( TRANSITION__AnalogSerialInput__, this );
        m_AnalogInputList.Add( TRANSITION__AnalogSerialInput__, TRANSITION );
        
        COLOR_TEMPERATURE = new AnalogInput( COLOR_TEMPERATURE__AnalogSerialInput__, this );
        m_AnalogInputList.Add( COLOR_TEMPERATURE__AnalogSerialInput__, COLOR_TEMPERATURE );
        
        RED = new AnalogInput( RED__AnalogSerialInput__, this );
        m_AnalogInputList.Add( RED__AnalogSerialInput__, RED );
        
        GREEN = new AnalogInput( GREEN__AnalogSerialInput__, this );
        m_AnalogInputList.Add( GREEN__AnalogSerialInput__, GREEN );
        
        BLUE = new AnalogInput( BLUE__AnalogSerialInput__, this );
        m_AnalogInputList.Add( BLUE__AnalogSerialInput__, BLUE );
        
        LEVEL_FB = new AnalogOutput( LEVEL_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( LEVEL_FB__AnalogSerialOutput__, LEVEL_FB );
        
        COLOR_TEMPERATURE_FB = new AnalogOutput( COLOR_TEMPERATURE_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( COLOR_TEMPERATURE_FB__AnalogSerialOutput__, COLOR_TEMPERATURE_FB );
        
        RED_FB = new AnalogOutput( RED_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( RED_FB__AnalogSerialOutput__, RED_FB );
        
        GREEN_FB = new AnalogOutput( GREEN_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( GREEN_FB__AnalogSerialOutput__, GREEN_FB );
        
        BLUE_FB = new AnalogOutput( BLUE_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( BLUE_FB__AnalogSerialOutput__, BLUE_FB );
        
        NAME__DOLLAR__ = new StringOutput( NAME__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( NAME__DOLLAR____AnalogSerialOutput__, NAME__DOLLAR__ );
        
        CHANNEL = new UShortParameter( CHANNEL__Parameter__, this );
        m_ParameterList.Add( CHANNEL__Parameter__, CHANNEL );
        
        LOADNAME = new StringParameter( LOADNAME__Parameter__, this );
        m_ParameterList.Add( LOADNAME__Parameter__, LOADNAME );
        
        
        // POLLTIMER_Callback has to exist before UPDATESTATE first calls CreateWait with it.
        POLLTIMER_Callback = new WaitFunction( POLLTIMER_CallbackFn );
        
        LOADON.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOADON_OnPush_0, false ) );
        LOADOFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOADOFF_OnPush_1, false ) );
        DIMUP.OnDigitalPush.Add( new InputChangeHandlerWrapper( DIMUP_OnPush_2, false ) );
        DIMDOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( DIMDOWN_OnPush_3, false ) );
        DIMUP.OnDigitalRelease.Add( new InputChangeHandlerWrapper( DIMUP_OnRelease_4, false ) );
        // DIMDOWN's release uses the same handler as DIMUP's, so both send DimStop.
        DIMDOWN.OnDigitalRelease.Add( new InputChangeHandlerWrapper( DIMUP_OnRelease_4, false ) );
        QUERY.OnDigitalPush.Add( new InputChangeHandlerWrapper( QUERY_OnPush_5, false ) );
        LEVEL.OnAnalogChange.Add( new InputChangeHandlerWrapper( LEVEL_OnChange_6, false ) );
        TRANSITION.OnAnalogChange.Add( new InputChangeHandlerWrapper( TRANSITION_OnChange_7, false ) );
        COLOR_TEMPERATURE.OnAnalogChange.Add( new InputChangeHandlerWrapper( COLOR_TEMPERATURE_OnChange_8, false ) );
        RED.OnAnalogChange.Add( new InputChangeHandlerWrapper( RED_OnChange_9, false ) );
        GREEN.OnAnalogChange.Add( new InputChangeHandlerWrapper( GREEN_OnChange_10, false ) );
        BLUE.OnAnalogChange.Add( new InputChangeHandlerWrapper( BLUE_OnChange_11, false ) );
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
        
    } 
    
    /// <summary>
    /// Each instance gets its own WeldaVioDevice for commands, while replies come back through the
    /// static events and are filtered by ID.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        DEV  = new JALDERA.WeldaVioDevice();
        
        
    }
    
    public UserModuleClass_WELDAVIO_RGB_V2 ( string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    
    /// <summary>
    /// Returns 1 for null and 0 otherwise, the integer truth value used throughout the module.
    /// </summary>
    public int IsNull(object obj)
    { return (obj == null) ? 1 : 0; }
    
    
    JALDERA.WeldaVioDevice DEV;
    /// <summary>
    /// Empty until a matching sync; the input handlers, UPDATESTATE and the event filters all
    /// compare against it.
    /// </summary>
    private CrestronString ID;
    /// <summary>
    /// Name key compared with each sync event's Name; set once in FunctionMain.
    /// </summary>
    CrestronString LOADNAMEID;
    /// <summary>
    /// Poll interval taken from the sync; used both to create POLLTIMER and to retime it.
    /// </summary>
    ushort POLLRATE = 0;
    /// <summary>
    /// Set to 1 in FunctionMain and cleared by the first matching sync, so the polling loop is
    /// started only once.
    /// </summary>
    ushort FIRSTRUN = 0;
    /// <summary>
    /// 1 while the POLLTIMER loop is running; FEEDBACKON and FEEDBACKOFF retime the wait only when
    /// it is set.
    /// </summary>
    ushort POLLINGACTIVE = 0;
    /// <summary>
    /// Last known level. It survives an off, so FEEDBACKON can restore the level display.
    /// </summary>
    ushort LASTLEVEL = 0;
    /// <summary>
    /// Fade time passed to power, dim, level and colour commands.
    /// </summary>
    ushort TRANSITIONTIME = 0;
    /// <summary>
    /// Bounds for color temperature and transition; all four are 0 until the first matching sync
    /// fills them in.
    /// </summary>
    ushort TEMPERATUREMAX = 0;
    ushort TEMPERATUREMIN = 0;
    ushort TRANSITIONMAX = 0;
    ushort TRANSITIONMIN = 0;
    WaitFunction POLLTIMER_Callback;
    private SplusNVRAM _SplusNVRAM = null;
    
    
    }
    
}
