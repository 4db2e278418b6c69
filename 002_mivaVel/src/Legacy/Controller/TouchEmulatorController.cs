using System;
using System.Collections.Generic;
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Commands;
namespace mivaVel.Legacy.Controller
{
    /// <summary>
    /// Maps touch emulator event names to command types and creates a new command instance for each
    /// dispatched event.
    /// </summary>
    public sealed class TouchEmulatorController
    {
        /// <summary>A dictionary for mapping events to commands.</summary>
        private Dictionary<string, Type> EventCommandMappings;

        /// <summary>The singleton instance of the control manager.</summary>
        private static volatile TouchEmulatorController _instance;

        /// <summary>Registers the commands for the touch emulator events.</summary> 
        public void InitializeCommands()
        {
            // Add commands related to the touch emulator operations
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_PLAYBACK_FILE,
                this.GetType(typeof(TouchEmulatorPlayBackFileCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_STOP_PLAY,
                this.GetType(typeof(TouchEmulatorStopPlayCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_SETUP_RECORD,
                this.GetType(typeof(TouchEmulatorSetupRecordCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD,
                this.GetType(typeof(TouchEmulatorUpdateRecordCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_END_RECORD,
                this.GetType(typeof(TouchEmulatorEndRecordCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_FORWARD,
                this.GetType(typeof(TouchEmulatorSelectFileForwardCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_BACKWARD,
                this.GetType(typeof(TouchEmulatorSelectFileBackwardCommand).Name));
            AddCommand(TouchEmulatorEvent.TOUCH_EMULATOR_GENERATE_STATISTICS,
                this.GetType(typeof(TouchEmulatorGenerateStatisticsCommand).Name));
        }

        public Type GetType(string objectType)
        {
            // The second argument makes an unresolvable name throw instead of returning null, so a
            // missing command type fails while the singleton is constructed.
            return Type.GetType("mivaVel.Legacy.Commands." + objectType, true);
        }

        /// <summary>Creates a new instance of a controller and initializes
        /// the command dictionary.</summary>
        private TouchEmulatorController()
        {
            EventCommandMappings = new Dictionary<string, Type>();
            // Commands are registered in the constructor, so the mapping is complete before
            // Instance hands out the object.
            InitializeCommands();
        }

        /// <summary>Implements singleton pattern.</summary>
        /// <remarks>Single instance of the controller (singleton pattern).</remarks>
        public static TouchEmulatorController Instance
        {
            get
            {
                // Multi-thread safe lazy instance ... double check,
                // volatile and sync all used.
                if (null == _instance)
                {
                    // _syncRoot is set by the static field initializer, which runs before Instance
                    // can first be read.
                    lock (_syncRoot)
                    {
                        if (null == _instance)
                            _instance = new TouchEmulatorController();
                    }
                }
                return _instance;
            }
        }

        /// <summary>Adds a correspondence between an event name and a Command.</summary>
        /// <param name="eventName">The name of the event which 
        /// will be mapped to a command.</param>
        /// <param name="commandType">The type of the command</param>
        public void AddCommand(string eventName, Type commandType)
        {
            // Each event name may be registered only once, because a duplicate makes
            // Dictionary.Add throw.
            EventCommandMappings.Add(eventName, commandType);
        }

        /// <summary>Dispatches a MappedEventBase to the corresponding command.</summary>
        /// <param name="e">The event to dispatch.</param>
        public void DispatchEvent(MappedEventBase e)
        {
            // Execute the command
            ICommand command = (ICommand)Activator.CreateInstance(EventCommandMappings[e.Type]); // Activator uses param-less constructor
            // An unmapped e.Type throws KeyNotFoundException on the line above. A command type
            // without a public parameterless constructor also fails there.
            command.Execute(e);
        }

        /// <summary>
        /// Used for thread synchronization when creating controller singleton.
        /// </summary> 
        private static object _syncRoot = new Object();
    }
}
