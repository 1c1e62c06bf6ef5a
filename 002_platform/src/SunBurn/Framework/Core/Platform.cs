#region Using Statements
using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.Storage;
using BraveTo.SunBurn.Framework.System;
#endregion

namespace BraveTo.SunBurn.Framework.Core
{
    #region Public API Abstracted Platform Singleton Class

    /// <summary>
    /// Base platform class that provides all cross platform functionality of the SunBurn engine.
    /// </summary>
    public abstract class Platform : IDisposable
    {
        #region SunBurn Interfaces Defined by Platform base class

        /// <summary>
        /// Identifies the specific implementation of the Sunburn engine for this module.
        /// </summary>
        public abstract PlatformType PlatformType
        {
            get;
        }

        protected StorageDevice _StorageDevice;

        /// <summary>
        /// Reference to active audio device
        /// </summary>
        public AudioDevice AudioDevice
        {
            get { return _AudioDevice; }
            protected set { _AudioDevice = value; }
        }
        private AudioDevice _AudioDevice;

        /// <summary>
        /// Reference to active graphics device
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return _GraphicsDevice; }
            protected set { _GraphicsDevice = value; }
        }
        private GraphicsDevice _GraphicsDevice;

        /// <summary>
        /// Reference to active input device
        /// </summary>
        public InputDevice InputDevice
        {
            get { return _InputDevice; }
            protected set { _InputDevice = value; }
        }
        private InputDevice _InputDevice;

        /// <summary>
        /// Reference to active title device
        /// </summary>
        public TitleDevice TitleDevice
        {
            get { return _TitleDevice; }
            protected set { _TitleDevice = value; }
        }
        private TitleDevice _TitleDevice;

        /// <summary>
        /// Reference to active system device
        /// </summary>
        public SystemDevice SystemDevice
        {
            get { return _SystemDevice; }
            protected set { _SystemDevice = value; }
        }
        private SystemDevice _SystemDevice;

        /// <summary>
        /// Reference to active storage device
        /// </summary>
        public StorageDevice StorageDevice
        {
            get
            {
                if ( _StorageDevice == null )
                    _StorageDevice = DelayedStorageDeviceCreation();

                return _StorageDevice;
            }
        }

        #endregion

        #region Platform instantiation and cleanup - Platform specific
        /// <summary>
        /// Platform specific creation of the storage device, invoked on first access of StorageDevice.
        /// </summary>
        protected abstract StorageDevice DelayedStorageDeviceCreation();


        /// <summary>
        /// Perform changeable storage settings, the ability to change is platform specific
        /// </summary>
        /// <remarks>
        /// Note this method has platform specific implementation and may or may not allow changing
        /// indie or managed storage system settings. (OpenGL - allows for switching, XNA does not)
        /// </remarks>
        public abstract void ChangeStorageSettings();


        /// <summary>
        /// Gets the native handle of the current target window.
        /// </summary>
        public abstract IntPtr GetTargetWindowAsHandle();
        #endregion


        #region Public Interface to enforcing a single platform and datamodel ownership

        /// <summary>
        /// Static reference to reference a platform for singular interaction.
        /// </summary>
        /// <remarks>
        /// Provides a singular mechanism for all platform related interaction.
        /// All activity is directed and deferred by the typed platform object only.
        /// </remarks>
        public static Platform Instance
        {
            get { return _Instance; }
            private set { _Instance = value; }
        }
        private static Platform _Instance;


        /// <summary>
        /// Indicates dispose has been invoked on the platform. Other components
        /// can use this method to check their validity in cleanup methods
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }

        #endregion


        #region Instantiation, game loop and method invocation


        /// <summary>
        /// Constructor - initializes a platform object.
        /// </summary>
        public Platform( GraphicsProfile targetGraphicsProfile )
        {
            Instance = this;


            Init( targetGraphicsProfile );
        }

        /// <summary>
        /// Performs initialization of a platform object. This is virtual so that child classes
        /// may also provide optionally supplemental initialization. Platform implementations are
        /// responsible for initializing for members, initializing the game host runner, hooking up
        /// events and creating class instances.
        /// </summary>
        protected virtual void Init( GraphicsProfile targetGraphicsProfile )
        {
            Dispose();
            IsDisposed = false;

            RunManually = new GameRunnerManual();
        }


        /// <summary>
        /// Processes the main thread work dispatch queue. NOTE: this method must be manually called regardless
        /// of which main run paradigm you have chosen.
        /// </summary>
        public virtual void ProcessEvents()
        {
            if ( _SystemDevice != null )
                _SystemDevice.MainThreadWorkDispatcher.ProcessEvents();
        }


        private List< IDisposable > managedDisposableOwned = new List< IDisposable >();
        private List< IUnloadable > managedUnloadableOwned = new List< IUnloadable >();


        /// <summary>
        /// Assigns disposable ownership to the platform, recommended for resources that don't have a
        /// logical reliable owner (such as static storage or other cross platform governance, never quite
        /// goes away...) or can't be cleaned up elegantly elsewhere.
        /// </summary>
        public virtual void AssignOwnership( IDisposable resource )
        {
            if ( !managedDisposableOwned.Contains( resource ) )
                managedDisposableOwned.Add( resource );
        }


        /// <summary>
        /// Assigns unloadable ownership to the platform, recommended for resources that don't have a
        /// logical reliable owner (such as static storage or other cross platform governance, never quite
        /// goes away...) or can't be cleaned up elegantly elsewhere.
        /// </summary>
        public virtual void AssignOwnership( IUnloadable resource )
        {
            if ( !managedUnloadableOwned.Contains( resource ) )
                managedUnloadableOwned.Add( resource );
        }


        /// <summary>
        /// Dispose cleans up the platform. The platform implementation is responsible for cleaning up
        /// any members that it has created, as well as de-allocating and releasing shared resources.
        /// </summary>
        public virtual void Dispose()
        {
            SetGameScreen( null );

            if ( _SystemDevice != null )
                _SystemDevice.MainThreadWorkDispatcher.CompleteAllEvents();

            foreach ( IDisposable item in managedDisposableOwned )
                item.Dispose();
            foreach ( IUnloadable item in managedUnloadableOwned )
                item.Unload();


            DisposalHelper.SafeDispose( ref _AudioDevice );
            DisposalHelper.SafeDispose( ref _GraphicsDevice );
            DisposalHelper.SafeDispose( ref _InputDevice );
            DisposalHelper.SafeDispose( ref _StorageDevice );
            DisposalHelper.SafeDispose( ref _TitleDevice );
            DisposalHelper.SafeDispose( ref _SystemDevice );

            DisposalHelper.SafeDispose( ref _RunAsGameLoop );
            DisposalHelper.SafeDispose( ref _RunManually );

            IsDisposed = true;
        }


        /// <summary>
        /// Gets the current object that should be used as a game window.
        /// </summary>
        public object GetTargetWindow()
        {
            return _TargetWindow;
        }


        /// <summary>
        /// Marks the target window to be used by all components.
        /// </summary>
        /// <remarks>
        /// For Android this is an activity, OpenGL/Xna this is a WinForm or Handle,
        /// and in Silverlight this is a container.
        /// </remarks>
        /// <param name="window">Object to use as the target window.</param>
        /// <param name="presentationParameters">Defines specific detailed window properties (optionally null)</param>
        public virtual void SetTargetWindow( object window, IPresentationParameters presentationParameters )
        {
            //prevent callbacks that reference the target window from invoking during window changes
            if ( _SystemDevice != null )
                _SystemDevice.MainThreadWorkDispatcher.ProcessEvents();

            _TargetWindow = window;

            if ( _GraphicsDevice != null )
                _GraphicsDevice.SetTargetWindow( window, presentationParameters );

            if ( _AudioDevice != null )
                _AudioDevice.SetTargetWindow( window );

            if ( _InputDevice != null )
                _InputDevice.SetTargetWindow( window );

            if ( _StorageDevice != null )
                _StorageDevice.SetTargetWindow( window );

            if ( _SystemDevice != null )
                _SystemDevice.SetTargetWindow( window );

            if ( _TitleDevice != null )
                _TitleDevice.SetTargetWindow( window );
        }
        //internal target window state
        private object _TargetWindow;


        /// <summary>
        /// Reference to currently set game screen.
        /// </summary>
        public GameScreen CurrentGameScreen
        {
            get { return _CurrentGameScreen; }
            private set { _CurrentGameScreen = value; }
        }
        private GameScreen _CurrentGameScreen;


        /// <summary>
        /// Provides access to the GameRunnerAsPlatformLoop runner object. Check the platform specific
        /// object for additional information.
        /// </summary>
        public GameRunnerAsGameLoop RunAsGameLoop
        {
            get { return _RunAsGameLoop; }
            set { _RunAsGameLoop = value; }
        }
        private GameRunnerAsGameLoop _RunAsGameLoop;


        /// <summary>
        /// Provides access to the GameRunnerManual runner object. There is typically one instance
        /// of this object per platform (though it can be emulated by an app).
        /// </summary>
        public GameRunnerManual RunManually
        {
            get { return _RunManually; }
            set { _RunManually = value; }
        }
        private GameRunnerManual _RunManually;


        /// <summary>
        /// Formally sets the current game screen - row stuff happens here.
        /// </summary>
        /// <param name="screen">Screen to assign as the logical current game screen.</param>
        public void SetGameScreen( GameScreen screen )
        {
            //prevent callbacks that reference the target window from invoking during window changes
            if ( _SystemDevice == null )
                return;
            _SystemDevice.MainThreadWorkDispatcher.ProcessEvents();

            _SystemDevice.MainThreadWorkDispatcher.Invoke(
                () => {

                    if ( CurrentGameScreen != null )
                        CurrentGameScreen.UnloadContent();

                    CurrentGameScreen = screen;

                    if ( CurrentGameScreen != null ) {
                        CurrentGameScreen.LoadContent();
                        CurrentGameScreen.StartLoadContentInBackground();
                    }

                }, WorkDispatcher.DispatchType.ForceDeferredNonBlocking
            );
        }

        #endregion
    }

    #endregion
}
