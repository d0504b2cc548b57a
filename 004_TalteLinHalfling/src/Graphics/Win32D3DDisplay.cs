/*
 * Drives a Direct3D device bound to a Win32 window as a Display. The constructor checks that the
 * adapter supports the requested windowed or fullscreen setup, sizes the window, creates the
 * device from present parameters built from the current Screen, sets fixed render states and saves
 * the default back buffer and depth surface. Each frame runs BeginFrame, then draw calls, then
 * EndFrame. BeginFrame recovers a lost device and applies any pending screen change by resetting
 * the device. Draw calls go through prepareDeviceState and checkState, which compare the renderer
 * State and the requested texture, stream and world matrix with cached values and send the device
 * only what differs. The Screen and ScreenSize setters and window resizes set needReset, so these
 * changes take effect at the start of the next frame.
 */
using System;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Windows;
using Dx = Microsoft.DirectX;
using Drw = System.Drawing;
using Df = Microsoft.DirectX.Direct3D.Format;
using D3d = Microsoft.DirectX.Direct3D;
using Dinput = Microsoft.DirectX.DirectInput;
using Dsound = Microsoft.DirectX.DirectSound;
using R = TalteLin.Halfling.Geometry.Rect;
using P = System.Drawing.Point;

namespace TalteLin.Halfling.Graphics {
  #region Win32D3DDisplay
  public class Win32D3DDisplay : Display {
    // Constructor
    public Win32D3DDisplay(Win32BaseWindow window, Screen screen,
        int adapter, bool noFullScreen) {
      // All device-related fields start cleared. The window is assigned only after
      // testCompatibility passes, and testCompatibility can throw.
      dev = null;
      this.window = null;
      normalRenderTarget = null;
      normalDepthTarget = null;
      needReset = false;
      resetting = false;
      
      // Record desktop color format
      desktopFormat = D3d.Manager.Adapters[adapter].CurrentDisplayMode.Format;
      
      // Record settings
      this.screen = screen;
      // newScreen starts equal to screen, so no change is pending. The Screen setter later writes
      // requested screens here. Screen, adapter, desktopFormat and screenModes must all be set
      // before testCompatibility runs, because it reads each of them.
      newScreen = screen;
      this.noFullScreen = noFullScreen;
      this.adapter = adapter;
      
      // Get a list of allowable fullscreen modes
      screenModes = GetModes(adapter);
      
      // Ensure full-screen and windowed mode compatibility
      testCompatibility();
      
      // Prepare the window
      this.window = window;
      // The windowed location and size saved here are restored by reset() when the display returns
      // to windowed mode. createPresentParameters also uses windowSize as the windowed back buffer
      // size.
      window.Windowed = screen.Windowed;
      windowLoc = window.Location;
      windowSize = window.Size;
      // The maximized state can only be read through the Form of a Win32Window. Any other window
      // type starts as not maximized.
      if(window is Win32Window)
        windowMaximized = ((Win32Window)window).Form.WindowState ==
          System.Windows.Forms.FormWindowState.Maximized;
      else
        windowMaximized = false;
      // onWindowResized saves the new windowed geometry and schedules a reset for the next frame.
      window.Resized +=
        new WindowDelegate(onWindowResized);
      // This runs before createPresentParameters, so in fullscreen the window already has the
      // mode's size when the device is created.
      setWindowSize();
      
      // Create a set of presentation parameters
      D3d.PresentParameters pp = createPresentParameters();
      
      // Create the device
      // Set hardware transform and light if available, otherwise set software    
      dev = new D3d.Device(adapter,
                           D3d.DeviceType.Hardware,
                           window.Handle,
                           D3d.Manager.GetDeviceCaps(adapter,
                                                     D3d.DeviceType.Hardware)
                                 .DeviceCaps.SupportsHardwareTransformAndLight ?
                               D3d.CreateFlags.MultiThreaded |
                               D3d.CreateFlags.HardwareVertexProcessing :
                               D3d.CreateFlags.MultiThreaded |
                               D3d.CreateFlags.SoftwareVertexProcessing,
                           pp);
                           
      // Listen for device events
      dev.DeviceReset += new EventHandler(onAfterReset);
      // Both handlers check the resetting flag. During reset() the device events are ignored, and
      // reset() calls beforeReset and afterReset itself, once each.
      dev.DeviceLost += new EventHandler(onBeforeReset);
      
      // Initialize settings
      initSettings();
      
      // Record state
      restorePreparedState();
      
      // Record the current render targets
      normalRenderTarget = dev.GetRenderTarget(0);
      // setRenderTarget(null) switches back to these two surfaces. afterReset reads them again
      // after each reset.
      normalDepthTarget = dev.DepthStencilSurface;
    }
    
    // Fields
    D3d.Device dev;
    Win32BaseWindow window;
    D3d.Surface normalRenderTarget;
    D3d.Surface normalDepthTarget;
    /// <summary>
    /// Set by the Screen and ScreenSize setters and by window resizes. BeginFrame consumes it.
    /// </summary>
    bool needReset;
    /// <summary>
    /// True only while reset() is resetting the device. While it is true, device events and window
    /// resizes are ignored.
    /// </summary>
    bool resetting;
    /// <summary>
    /// Read once, at construction. Windowed and noFullScreen back buffers use this format.
    /// </summary>
    Df desktopFormat;
    
    // Image creation methods
    public override Image CreateImage(Drw.Size size) {
      return new Win32D3DImage(size, dev);
    }
    public override Image CreateImage(string filename,
        Drw.Color colorKey) {
      // An empty filename gives null instead of an image.
      if(filename == "") return null;
      return new Win32D3DImage(filename, colorKey, dev);
    }
    public override Image CreateImage(Drw.Bitmap bmp) {
      return new Win32D3DImage(bmp, dev);
    }

    // Creates a new Win32D3DRenderTarget object.
    public override RenderTarget CreateRenderTarget(Drw.Size size) {
      return new Win32D3DRenderTarget(size, dev);
    }
    
    // Creates a new Win32D3DTriangleBuffer with the given size.
    public override TriangleBuffer CreateTriangleBuffer(int size) {
      // The triangle buffer receives the display, not the raw device.
      return new Win32D3DTriangleBuffer(size, this);
    }

    // Begins rendering a frame
    public override void BeginFrame() {
      // A lost device is recovered before anything else touches the device. handleLostDevice may
      // block here until the device can be reset.
      invokeBeforeFrameBegin();
      handleLostDevice();
      
      // Record maximized window state
      if(window.Windowed)
        windowMaximized = window.WindowState ==
          System.Windows.Forms.FormWindowState.Maximized;
      
      // Handle changing the display
      if(needReset) {
        // newScreen becomes the applied screen before reset(), so testCompatibility and
        // createPresentParameters see the requested screen. If reset() throws, needReset stays
        // true and the change is tried again next frame.
        screen = newScreen;
        reset();
        needReset = false;
      }
      
      // Update saved window size and loc
      if(screen.Windowed && !windowMaximized) {
        // Geometry is saved only while the window is windowed and not maximized. Returning from
        // fullscreen therefore restores the last normal window size and position.
        windowLoc = window.Location;
        windowSize = window.Size;
      }
      
      // Do frame
      dev.BeginScene();
      // TriangleCount reports the finished frame's total. The running count restarts for the new
      // frame.
      lastTriangleCount = triangleCount;
      triangleCount = 0;
      
      // Ensure state is good
      checkState();
      
      // Calculate special matrices
      dev.Transform.View = hgmToDxm(curViewTransform.GetMatrix());
      // View and projection are sent on every frame. restorePreparedState does not restore these
      // two, so this is where they reach the device again after a reset.
      dev.Transform.Projection =
        hgmToDxm(curProjectionTransform.GetMatrix());
      
      invokeAfterFrameBegin();
    }
    
    // Ends rendering a frame
    public override void EndFrame() {
      invokeBeforeFrameEnd();
      
      // End scene
      dev.EndScene();
      // Present shows the back buffer that the scene just drew into.
      dev.Present();
      
      invokeAfterFrameEnd();
    }
    
    // Clears the screen
    public override void Clear(Drw.Color backBufferColor, float zBufferDepth) {
      checkState();
      // With a clipper set, only that rectangle of the target and z buffer is cleared. An empty
      // clipper clears the whole target. The stencil value 0 has no effect, because only the
      // Target and ZBuffer flags are passed.
      if(State.Clipper != R.Empty)
        dev.Clear(D3d.ClearFlags.Target | D3d.ClearFlags.ZBuffer,
                  backBufferColor, zBufferDepth, 0,
                  new Drw.Rectangle[]{State.Clipper});
      else
        dev.Clear(D3d.ClearFlags.Target | D3d.ClearFlags.ZBuffer,
                  backBufferColor, zBufferDepth, 0);
    }
    
    // Clears the back buffer of the screen
    public override void ClearBackBuffer(Drw.Color backBufferColor) {
      checkState();
      // Only the Target flag is passed, so the depth value 0f is ignored.
      if(State.Clipper != R.Empty)
        dev.Clear(D3d.ClearFlags.Target, backBufferColor, 0f, 0,
                  new Drw.Rectangle[]{State.Clipper});
      else
        dev.Clear(D3d.ClearFlags.Target, backBufferColor, 0f, 0);
    }
    
    // Clears the z buffer of the screen
    public override void ClearZBuffer(float zBufferDepth) {
      checkState();
      // Only the ZBuffer flag is passed, so the color value 0 is ignored.
      if(State.Clipper != R.Empty)
        dev.Clear(D3d.ClearFlags.ZBuffer, 0, zBufferDepth, 0,
                  new Drw.Rectangle[]{State.Clipper});
      else
        dev.Clear(D3d.ClearFlags.ZBuffer, 0, zBufferDepth, 0);
    }
    
    // Draws a single triangle
    public override void DrawTriangle(Triangle triangle, Image image,
        ITransform transform) {
      // No stream is passed. The vertices come from the Triangle value itself, and whatever vertex
      // buffer is bound stays bound.
      prepareDeviceState(image, null,
                         transform.GetMatrix());
      dev.DrawUserPrimitives(D3d.PrimitiveType.TriangleList, 1, triangle);
      incrementTriangleCount(1);
    }
    
    // Draws multiple triangles
    public override void DrawTriangleBuffer(TriangleBuffer buffer,
        int firstIndex, int lastIndex, Image image,
        ITransform transform) {
      if(buffer.Size == 0) return;
      // Only a Win32D3DTriangleBuffer is accepted. Any other buffer type fails this cast.
      Win32D3DTriangleBuffer sBuf = (Win32D3DTriangleBuffer)buffer;
      sBuf.PrepareForRendering();
      prepareDeviceState(image,
                         sBuf.VertexBuffer,
                         transform.GetMatrix());
      // firstIndex and lastIndex are inclusive triangle indices, and each triangle takes three
      // vertices. Example: firstIndex 2 and lastIndex 4 start at vertex 6 and draw 3 triangles.
      dev.DrawPrimitives(D3d.PrimitiveType.TriangleList,
                         firstIndex * 3,
                         lastIndex - firstIndex + 1);
      incrementTriangleCount(lastIndex - firstIndex + 1);
    }
    
    // Draws a line from start to end on the screen
    public override void DrawLine(Vertex start, Vertex end, Image image,
        ITransform transform) {
      prepareDeviceState(image, null, transform.GetMatrix());
      dev.DrawUserPrimitives(D3d.PrimitiveType.LineList, 1,
                             new Vertex[] {start, end});
      // A line adds one to the same counter that triangles use.
      incrementTriangleCount(1);
    }
    
    // Renders an IRenderable object
    public override void DrawObject(IRenderable obj) {
      obj.Draw();
    }
    
    // Save a screen shot of the display
    public override string SaveScreenShot(string filename) {
      // GetFrontBufferData copies the whole front buffer, so the surface is sized to the primary
      // screen rather than the window.
      Drw.Bitmap bmp = new Drw.Bitmap(DisplaySize.Width,
                                      DisplaySize.Height);
      D3d.Surface surface =
        new D3d.Surface(dev, bmp, D3d.Pool.Scratch);
      dev.GetFrontBufferData(0, surface);
      R loc = new R();
      // The saved region starts at the window's client origin in screen coordinates and is the
      // window's size. Only that part of the capture is written.
      loc.Location = window.ClientToScreen(new Drw.Point(0, 0));
      loc.Size = window.Size;
      // ".bmp" is appended unless the name already ends with it, in any letter case. For example,
      // "shot" becomes "shot.bmp" and "A.BMP" is kept. The returned name is the file actually
      // written.
      filename = filename.ToLower().EndsWith(".bmp") ? filename :
                 filename + ".bmp";
      D3d.SurfaceLoader.Save(filename, D3d.ImageFileFormat.Bmp,
                             surface, loc);
      surface.Dispose();
      bmp.Dispose();
      return filename;
    }
    
    #region Properties
    // Returns the Microsoft.DirectX.Direct3D.Device
    public D3d.Device Device {
      get { return dev; }
    }
    
    // Returns a Windows.Win32BaseWindow object for this display
    public Win32BaseWindow Window {
      get { return window; }
    }
    
    // Returns a new screen
    public override Screen Screen {
      // The getter returns the pending screen, which BeginFrame has not applied yet.
      get { return newScreen; }
    
      // Modifies the screen
      set {
        // The value is compared with the applied screen. If it differs, it waits in newScreen
        // until the next BeginFrame.
        if(!screen.Equals(value)) {
          newScreen = value;
          needReset = true;
        }
      }
    }
    
    // Returns the size of the viewport
    public override Drw.Size ScreenSize {
      get {
        // Windowed mode reports the window size. Fullscreen reports the size of the fullscreen
        // mode.
        if(screen.Windowed)
          return window.Size;
        else
          return screen.FullscreenMode.Size;
      }
      set {
        if(screen.Windowed)
          window.Size = value;
        else
          screen.FullscreenMode.Size = value;
        // Every assignment schedules a device reset, even if the size did not change.
        needReset = true;
      }
    }
    
    // Returns the size of the current screen
    public override Drw.Size DisplaySize {
      // This is the primary monitor's size, whatever adapter the device uses.
      get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size; }
    }
    
    // Returns the current screen mode
    public override ScreenMode ScreenMode {
      get {
        ScreenMode mode;
        // In windowed mode the size comes from the window, and the depth and refresh rate come
        // from the adapter's current desktop mode. formatToDepth throws if the desktop format is
        // outside its table.
        if(screen.Windowed) {
          mode.Size = ScreenSize;
          mode.ColorDepth =
            formatToDepth(D3d.Manager.Adapters[adapter].CurrentDisplayMode.Format);
          mode.RefreshRate =
            D3d.Manager.Adapters[adapter].CurrentDisplayMode.RefreshRate;
        }
        else
          mode = screen.FullscreenMode;
        return mode;
      }
    }
    
    // Returns a list containing the valid screen modes
    public override ScreenMode[] ScreenModes {
      get { return screenModes; }
    }
    
    // Returns the number of triangles drawn in the previous frame
    public override int TriangleCount {
      get { return lastTriangleCount; }
    }
    
    // Returns debugging information
    public override string DebugText {
      get {
        string toRet = "";
        // This local holds a ScreenMode and hides the screen field. The windowed flag below reads
        // the field through this.screen.
        ScreenMode screen = ScreenMode;
        toRet = toRet + GetType().Name + "\n";
        toRet += "  " + D3d.Manager.Adapters[adapter].Information.Description +
          " (" + D3d.Manager.Adapters[adapter].Information.DriverVersion
          + ")\n";
        toRet += this.screen.Windowed ? "  Windowed\n" : "  Full Screen\n";
        toRet += "  " + screen.Size.Width + " x " + screen.Size.Height + " x "
          + screen.ColorDepth + " (" + screen.RefreshRate + " hertz)\n";
        toRet += "  triangles: " + lastTriangleCount + "\n";
        return toRet;
      }
    }
    
    // Returns or sets whether or not the z buffer is written to
    public override bool EnableZBufferWriting {
      get {
        return dev.RenderState.ZBufferWriteEnable;
      }
      set {
        dev.RenderState.ZBufferWriteEnable = value;
      }
    }
    
    // Returns or sets whether or not the z buffer is tested
    public override bool EnableZBufferTesting {
      get {
        // After every reset, reinitSettings turns testing back on, even if it was set to false
        // here.
        return dev.RenderState.ZBufferEnable;
      }
      set {
        dev.RenderState.ZBufferEnable = value;
      }
    }
    
    // Returns the next renderer in the chain for this particular display
    public override IRenderer NextRenderer { get { return this; } }
    
    // Returns a reference to a display object
    public override Display Display { get { return this; } }

    #endregion
    
    #region Static Methods
    // Returns a list of display modes supported by an adapter
    public static ScreenMode[] GetModes(int adapter) {
      // The array is filled in the adapter's enumeration order and then sorted with ScreenMode's
      // own ordering. A mode whose format formatToDepth cannot convert makes the whole call throw.
      ScreenMode[] modes = new ScreenMode[D3d.Manager.Adapters[adapter]
        .SupportedDisplayModes.Count];
      int i = 0;
      foreach(D3d.DisplayMode dm in
          D3d.Manager.Adapters[adapter].SupportedDisplayModes) {
        modes[i] = new ScreenMode();
        modes[i].Size.Width = dm.Width;
        modes[i].Size.Height = dm.Height;
        modes[i].ColorDepth = formatToDepth(dm.Format);
        modes[i].RefreshRate = dm.RefreshRate;
        i++;
      }
      Array.Sort(modes);
      return modes;
    }
    #endregion
    
    #region Private Methods
    /// <summary>
    /// View and projection are compared with Equals, while the clipper and render target are
    /// compared with !=. Only the parts that differ from the cached values are sent to the device.
    /// </summary>
    private void checkState() {
      if(!State.View.Equals(curViewTransform)) {
        curViewTransform = State.View;
        dev.Transform.View = hgmToDxm(curViewTransform.GetMatrix());
      }
      if(!State.Projection.Equals(curProjectionTransform)) {
        curProjectionTransform = State.Projection;
        dev.Transform.Projection =
          hgmToDxm(curProjectionTransform.GetMatrix());
      }
      if(State.Clipper != curClipper) {
        setClipper(State.Clipper);
      }
      if(State.RenderTarget != curRenderTarget) {
        setRenderTarget(State.RenderTarget);
      }
    }

    private void setClipper(R clipper) {
      curClipper = clipper;
      // An empty clipper sets the scissor to the whole screen. Otherwise the clipper is cut to the
      // screen. For example, on 800x600 a clipper at (700,500) sized 200x200 becomes (700,500)
      // sized 100x100.
      if(clipper == R.Empty)
        dev.ScissorRectangle = new R(0, 0, ScreenSize.Width,
                                                    ScreenSize.Height);
      else {
        R none = new R(new P(), ScreenSize);
        R dclip = R.Intersect(none, clipper);
        dev.ScissorRectangle = dclip;
      }
    }
    
    private void setRenderTarget(RenderTarget renderTarget) {
      // Any target that is not a Win32D3DRenderTarget fails this cast. Null selects the default
      // back buffer.
      Win32D3DRenderTarget rt = (Win32D3DRenderTarget)renderTarget;
      curRenderTarget = rt;
      if(rt != null) {
        // Drawing goes to level 0 of the target's texture with the target's own depth surface. The
        // viewport covers the target's full size.
        dev.SetRenderTarget(0, rt.Texture.GetSurfaceLevel(0));
        dev.DepthStencilSurface = rt.DepthSurface;
        D3d.Viewport vp = new D3d.Viewport();
        vp.X = 0;
        vp.Y = 0;
        vp.Width = rt.Size.Width;
        vp.Height = rt.Size.Height;
        vp.MinZ = 0;
        vp.MaxZ = 1;
        dev.Viewport = vp;
      }
      else {
        // The surfaces saved at construction or after the last reset are bound again, with a
        // viewport the size of the screen.
        dev.SetRenderTarget(0, normalRenderTarget);
        dev.DepthStencilSurface = normalDepthTarget;
        D3d.Viewport vp = new D3d.Viewport();
        vp.X = 0;
        vp.Y = 0;
        vp.Width = ScreenSize.Width;
        vp.Height = ScreenSize.Height;
        vp.MinZ = 0;
        vp.MaxZ = 1;
        dev.Viewport = vp;
      }
    }
    
    private void prepareDeviceState(Image image,
                                    D3d.VertexBuffer stream,
                                    Matrix worldTransform) {
      // A render target and an image share no type that holds a texture; each is prepared
      // (unlocked) before it is drawn.
      D3d.Texture texture = null;
      if(image is Win32D3DRenderTarget) {
        ((Win32D3DRenderTarget)image).PrepareForRendering();
        texture = ((Win32D3DRenderTarget)image).Texture;
      } else if(image != null) {
        ((Win32D3DImage)image).PrepareForRendering();
        texture = ((Win32D3DImage)image).Texture;
      }
      checkState();
      // The texture transform is recalculated only when the texture changes. Scaling by 1/width
      // and 1/height turns texel coordinates into the 0 to 1 range. For example, on a 256x128
      // image, u=128 becomes 0.5. Without an image there is no texture and the transform is
      // identity.
      if(texture != curTexture) {
        dev.SetTexture(0, texture);
        curTexture = texture;
        Dx.Matrix texTransform = image != null ?
          Dx.Matrix.Scaling(1.0f / (float)image.Size.Width,
                            1.0f / (float)image.Size.Height, 1.0f) : Dx.Matrix.Identity;
        if(texTransform != curTextureTransform) {
          dev.Transform.Texture0 = texTransform;
          curTextureTransform = texTransform;
        }
      }
      // A null stream leaves the previously bound vertex buffer in place. User-primitive draws
      // pass null because they do not need a buffer.
      if(stream != null && stream != curStreamSource) {
        dev.SetStreamSource(0, stream, 0);
        curStreamSource = stream;
      }
      // The world matrix is sent only when it differs from the cached one under Equals.
      if(!worldTransform.Equals(curWorldTransform)) {
        dev.Transform.World = hgmToDxm(worldTransform);
        curWorldTransform = worldTransform;
      }
    }
    
    /// <summary>
    /// Sends the cached texture, texture transform, stream and world matrix to the device again.
    /// Direct3D returns device state to defaults on a reset, and this also runs after the device is
    /// first created.
    /// </summary>
    private void restorePreparedState() {
      dev.SetTexture(0, curTexture);
      dev.Transform.Texture0 = curTextureTransform;
      dev.SetStreamSource(0, curStreamSource, 0);
      dev.Transform.World = hgmToDxm(curWorldTransform);
    }
    
    private void incrementTriangleCount(int n) {
      triangleCount += n;
    }
    
    private void reset() {
      // Test compatibility
      testCompatibility();
      
      // Invoke before-reset methods
      beforeReset();
      // From here until afterReset, the device's own reset events and window resizes are ignored.
      resetting = true;
      
      // Create parameters
      D3d.PresentParameters pp = createPresentParameters();
      
      // Set the window to a fullscreen mode
      if(!screen.Windowed && !window.Windowed)
        dev.Reset(new D3d.PresentParameters[] {pp});
      // For fullscreen, the window leaves the maximized state and takes the mode's size before the
      // device reset.
      if(!screen.Windowed) {
        // The border goes first, so removing it cannot change the client size.
        window.Windowed = false;
        window.WindowState = System.Windows.Forms.FormWindowState.Normal;
        window.Size = screen.FullscreenMode.Size;
      }
      
      // Reset the device
      dev.Reset(new D3d.PresentParameters[] {pp});
      
      // Set the window to a windowed mode
      window.Windowed = screen.Windowed;
      // Returning to windowed mode restores the saved location, size and maximized state.
      if(screen.Windowed) {
        window.Location = windowLoc;
        window.Size = windowSize;
        window.WindowState = windowMaximized ?
          System.Windows.Forms.FormWindowState.Maximized :
          System.Windows.Forms.FormWindowState.Normal;
      }
      
      // Set window to normal state
      else
        window.WindowState =
          System.Windows.Forms.FormWindowState.Normal;
      
      // Invoke after-reset methods
      resetting = false;
      // resetting is cleared first, so afterReset really does reapply render states and the cached
      // state, read the default surfaces again and raise the after-reset event.
      afterReset();
    }
    
    private void setWindowSize() {
      // The window is resized only for true fullscreen. With noFullScreen, createPresentParameters
      // resizes it instead.
      if(!screen.Windowed && !noFullScreen)
        window.Size = screen.FullscreenMode.Size;
    }
    
    private D3d.PresentParameters createPresentParameters() {
      D3d.PresentParameters rVal = new D3d.PresentParameters();
      // There are three cases. Windowed uses the saved window size and the desktop format.
      // Fullscreen uses the mode's size, its depth converted with depthToFormat, and its refresh
      // rate. noFullScreen shows a fullscreen request in a window that is resized here to the
      // mode's size, with the desktop format.
      if(screen.Windowed) { // Windowed mode
        rVal.AutoDepthStencilFormat = D3d.DepthFormat.D16;
        rVal.BackBufferCount = 1;
        rVal.BackBufferFormat = desktopFormat;
        rVal.BackBufferWidth = windowSize.Width;
        rVal.BackBufferHeight = windowSize.Height;
        rVal.DeviceWindowHandle = window.Handle;
        rVal.EnableAutoDepthStencil = true;
        rVal.ForceNoMultiThreadedFlag = true;
        rVal.FullScreenRefreshRateInHz = 0;
        rVal.MultiSample = D3d.MultiSampleType.None;
        rVal.MultiSampleQuality = 0;
        // With vertical sync, Present waits for one vertical retrace. Otherwise it presents
        // immediately.
        rVal.PresentationInterval = screen.VerticalSync ?
          D3d.PresentInterval.One : D3d.PresentInterval.Immediate;
        rVal.PresentFlag = D3d.PresentFlag.None;
        rVal.SwapEffect = D3d.SwapEffect.Copy;
        rVal.Windowed = true;
      }
      else if(!noFullScreen) { // Full-screen mode
        rVal.AutoDepthStencilFormat = D3d.DepthFormat.D16;
        rVal.BackBufferCount = 1;
        rVal.BackBufferFormat = depthToFormat(screen.FullscreenMode.ColorDepth);
        rVal.BackBufferWidth = screen.FullscreenMode.Size.Width;
        rVal.BackBufferHeight = screen.FullscreenMode.Size.Height;
        rVal.DeviceWindowHandle = window.Handle;
        rVal.EnableAutoDepthStencil = true;
        rVal.ForceNoMultiThreadedFlag = true;
        rVal.FullScreenRefreshRateInHz = screen.FullscreenMode.RefreshRate;
        rVal.MultiSample = D3d.MultiSampleType.None;
        rVal.MultiSampleQuality = 0;
        rVal.PresentationInterval = screen.VerticalSync ?
          D3d.PresentInterval.One : D3d.PresentInterval.Immediate;
        rVal.PresentFlag = D3d.PresentFlag.None;
        rVal.SwapEffect = D3d.SwapEffect.Copy;
        rVal.Windowed = false;
      }
      else { // Windowed - NoFullScreen mode
        window.Size = screen.FullscreenMode.Size;
        rVal.AutoDepthStencilFormat = D3d.DepthFormat.D16;
        rVal.BackBufferCount = 1;
        rVal.BackBufferFormat = desktopFormat;
        rVal.BackBufferWidth = screen.FullscreenMode.Size.Width;
        rVal.BackBufferHeight = screen.FullscreenMode.Size.Height;
        rVal.DeviceWindowHandle = window.Handle;
        rVal.EnableAutoDepthStencil = true;
        rVal.ForceNoMultiThreadedFlag = true;
        rVal.FullScreenRefreshRateInHz = 0;
        rVal.MultiSample = D3d.MultiSampleType.None;
        rVal.MultiSampleQuality = 0;
        rVal.PresentationInterval = screen.VerticalSync ?
          D3d.PresentInterval.One : D3d.PresentInterval.Immediate;
        rVal.PresentFlag = D3d.PresentFlag.None;
        rVal.SwapEffect = D3d.SwapEffect.Copy;
        rVal.Windowed = true;
      }
      return rVal;
    }
    
    private void testCompatibility() {
      // The D16 depth format checked here is the one every present parameter set requests.
      // noFullScreen does not change which checks run, so a fullscreen request is still tested
      // against fullscreen formats.
      if(screen.Windowed) {
        if(!D3d.Manager.CheckDeviceType(adapter, D3d.DeviceType.Hardware,
            desktopFormat, desktopFormat, true))
          throw new HalflingException(this,
            "Hardware device type not supported in windowed mode.");
        if(!D3d.Manager.CheckDeviceFormat(adapter, D3d.DeviceType.Hardware,
            desktopFormat, D3d.Usage.DepthStencil, D3d.ResourceType.Surface,
            D3d.DepthFormat.D16))
          throw new HalflingException(this,
            "Depth format \"D16\" not supported in windowed mode.");
        if(!D3d.Manager.CheckDepthStencilMatch(adapter, D3d.DeviceType.Hardware,
            desktopFormat, desktopFormat, D3d.DepthFormat.D16))
          throw new HalflingException(this,
            "Depth format \"D16\" does not match the desktop format.");
      }
      else {
        // The requested mode must first appear in the list built by GetModes. Otherwise the format
        // checks below are never reached.
        testDisplayMode();
        if(!D3d.Manager.CheckDeviceType(adapter, D3d.DeviceType.Hardware,
            depthToFormat(screen.FullscreenMode.ColorDepth),
            depthToFormat(screen.FullscreenMode.ColorDepth), false))
          throw new HalflingException(this,
            "Hardware device type not supported in the requested fullscreen" +
            " format.");
        if(!D3d.Manager.CheckDeviceFormat(adapter, D3d.DeviceType.Hardware,
            depthToFormat(
              screen.FullscreenMode.ColorDepth),
              D3d.Usage.DepthStencil, D3d.ResourceType.Surface,
              D3d.DepthFormat.D16))
          throw new HalflingException(this,
            "Depth format \"D16\" not supported in the requested fullscreen" +
            " format.");
        if(!D3d.Manager.CheckDepthStencilMatch(adapter, D3d.DeviceType.Hardware,
            depthToFormat(screen.FullscreenMode.ColorDepth),
            depthToFormat(screen.FullscreenMode.ColorDepth), D3d.DepthFormat.D16))
          throw new HalflingException(this,
            "Depth format \"D16\" does not match the desktop format.");
      }
    }
    
    /// <summary>
    /// Finds an exact match under ScreenMode.Equals. If there is none, it throws.
    /// </summary>
    private void testDisplayMode() {
      // Find display mode
      foreach(ScreenMode mode in screenModes)
        if(mode.Equals(screen.FullscreenMode))
          return;
      
      // Not found? Throw an exception
      throw new HalflingException(this,
        "The requested display mode is not supported for fullscreen mode.");
    }
    
    private void initSettings() {
      reinitSettings();
    }
    
    /// <summary>
    /// Runs after device creation and after each reset. The alpha test with reference 0 and Greater
    /// discards fully transparent pixels. Blending uses source alpha and inverse source alpha.
    /// Texture alpha is multiplied by diffuse alpha.
    /// </summary>
    private void reinitSettings() {
      // State
      dev.RenderState.Lighting = false;
      dev.RenderState.AlphaTestEnable = true;
      dev.RenderState.ReferenceAlpha = 0x00;
      dev.RenderState.AlphaFunction = D3d.Compare.Greater;
      dev.RenderState.AlphaBlendEnable = true;
      dev.RenderState.SourceBlend = D3d.Blend.SourceAlpha;
      dev.RenderState.DestinationBlend = D3d.Blend.InvSourceAlpha;
      dev.RenderState.BlendOperation = D3d.BlendOperation.Add;
      dev.TextureState[0].AlphaArgument1 = D3d.TextureArgument.TextureColor;
      dev.TextureState[0].AlphaArgument2 = D3d.TextureArgument.Diffuse;
      dev.TextureState[0].AlphaOperation = D3d.TextureOperation.Modulate;
      dev.RenderState.ZBufferEnable = true;
      // The scissor test, which setClipper relies on, is enabled only when the hardware reports
      // support for it.
      if(D3d.Manager.GetDeviceCaps(adapter, D3d.DeviceType.Hardware)
          .RasterCaps.SupportsScissorTest)
        dev.RenderState.ScissorTestEnable = true;
      dev.RenderState.PointSpriteEnable = true;
      // Count2 passes the two texture coordinates through the Texture0 matrix that
      // prepareDeviceState sets. This is what applies the texel-to-0..1 scaling.
      dev.TextureState[0].TextureTransform = D3d.TextureTransform.Count2;
      D3d.Viewport vp = new D3d.Viewport();
      vp.X = 0;
      vp.Y = 0;
      vp.Width = ScreenSize.Width;
      vp.Height = ScreenSize.Height;
      vp.MinZ = 0;
      vp.MaxZ = 1;
      dev.Viewport = vp;
      
      // Vertex Format
      dev.VertexFormat = D3d.VertexFormats.Diffuse | D3d.VertexFormats.Texture1
                       | D3d.VertexFormats.Position;
    }
    
    /// <summary>
    /// Blocks the frame while the device is lost. Every 100 ms it pumps window messages so the
    /// application stays responsive, then asks the device again. It leaves the loop only when the
    /// device reports that it can be reset, and then rebuilds it with reset(); a device that can
    /// already be reset at the first ask is rebuilt at once. Painting is suppressed while this
    /// runs; if an exception escapes, SuppressPaint stays true.
    /// </summary>
    private void handleLostDevice() {
      window.SuppressPaint = true;
      try {
        dev.TestCooperativeLevel();
      }
      catch(D3d.DeviceLostException) {
        bool loop = true;
        do {
          try {
            System.Threading.Thread.Sleep(100);
            System.Windows.Forms.Application.DoEvents();
            dev.TestCooperativeLevel();
          }
          catch(D3d.DeviceLostException) {}
          catch(D3d.DeviceNotResetException) {
            reset();
            loop = false;
          }
          catch(Exception e) {
            throw e;
          }
        } while(loop);
      }
      catch(D3d.DeviceNotResetException) {
        reset();
      }
      catch(Exception e) {
        throw e;
      }
      window.SuppressPaint = false;
    }
    
    /// <summary>
    /// Reads the scissor rectangle and subtracts twice X from its width and twice Y from its
    /// height. It returns Empty when the result is the full-screen rectangle. For example, a
    /// scissor at (10,10) sized 800x600 becomes (10,10) sized 780x580.
    /// </summary>
    private R getDevClipper() {
      R devClip;
      devClip = dev.ScissorRectangle;
      devClip.Width -= 2 * devClip.X;
      devClip.Height -= 2 * devClip.Y;
      if(devClip == new R(0, 0, ScreenSize.Width, ScreenSize.Height))
        return R.Empty;
      return devClip;
    }
    
    private void beforeReset() {
      // Raises the before-reset event only when the device reset was not started by reset().
      // reset() calls this itself before setting the flag.
      if(!resetting) invokeBeforeReset();
    }
    
    /// <summary>
    /// Runs on the device's DeviceLost event.
    /// </summary>
    private void onBeforeReset(object sender, EventArgs e) {
      beforeReset();
    }
    
    private void afterReset() {
      // Skipped while reset() runs, because reset() calls this itself once the flag is cleared.
      if(!resetting) {
        reinitSettings();
        restorePreparedState();
        normalRenderTarget = dev.GetRenderTarget(0);
        normalDepthTarget = dev.DepthStencilSurface;
        invokeAfterReset();
      }
    }
    
    private void onAfterReset(object sender, EventArgs e) {
      afterReset();
    }
    
    private void onWindowResized(Window win) {
      // Resizes during a reset, or while the window is not windowed, are ignored. This stops the
      // size that reset() imposes from overwriting the saved windowed geometry.
      if(!resetting && window.Windowed) {
        windowSize = window.Size;
        windowLoc = window.Location;
        needReset = true;
      }
    }
    
    // Private Fields
    bool noFullScreen;
    /// <summary>
    /// The modes sorted by GetModes at construction. testDisplayMode searches this list.
    /// </summary>
    ScreenMode[] screenModes;
    int adapter;
    Screen screen;
    Screen newScreen;
    P windowLoc;
    Drw.Size windowSize;
    bool windowMaximized;
    /// <summary>
    /// The count for the frame in progress. lastTriangleCount holds the finished frame's total.
    /// </summary>
    int triangleCount;
    int lastTriangleCount;
    /// <summary>
    /// These cur fields mirror what was last sent to the device, so unchanged values can be
    /// skipped. restorePreparedState sends the first four again after a reset.
    /// </summary>
    D3d.Texture curTexture;
    D3d.VertexBuffer curStreamSource;
    Matrix curWorldTransform;
    Dx.Matrix curTextureTransform;
    ITransform curViewTransform;
    ITransform curProjectionTransform;
    Win32D3DRenderTarget curRenderTarget;
    R curClipper;
    
    #endregion
    
    #region Private Static Methods

    // Converts an integer depth value to a Direct3D.Format
    internal static Df depthToFormat(int depth) {
      // This table and formatToDepth are inverses of each other. Any other value throws.
      switch(depth) {
        case 8:         return Df.R3G3B2;
        case 15:        return Df.X1R5G5B5;
        case 16:        return Df.R5G6B5;
        case 24:        return Df.R8G8B8;
        case 32:        return Df.X8R8G8B8;
        case 33:        return Df.A2B10G10R10;
        case 64:        return Df.A16B16G16R16;
        default:
          throw new HalflingException("Unable to convert depth \"" + depth
            + "\" to a Direct3D Format.");
      }
    }
    
    // Converts a Direct3D.Format to an integer depth value
    internal static int formatToDepth(Df format) {
      switch(format) {
        case Df.R3G3B2:      return 8;
        case Df.X1R5G5B5:    return 15;
        case Df.R5G6B5:      return 16;
        case Df.R8G8B8:      return 24;
        case Df.X8R8G8B8:    return 32;
        case Df.A2B10G10R10: return 33;
        case Df.A16B16G16R16:return 64;
        default:
          throw new HalflingException("Unable to convert format \""
            + format.ToString() + "\" to an integer depth value.");
      }
    }
    
    // Converts a Halfling matrix to a DirectX matrix
    internal static Dx.Matrix hgmToDxm(Matrix m) {
      // Each element at (row, column) is placed at (column, row), so the matrix is transposed.
      // dxmToHgm uses the same mapping in reverse, so a round trip gives back the original values.
      return new Dx.Matrix {
        M11 = m.XX,
        M21 = m.XY,
        M31 = m.XZ,
        M41 = m.XW,
        M12 = m.YX,
        M22 = m.YY,
        M32 = m.YZ,
        M42 = m.YW,
        M13 = m.ZX,
        M23 = m.ZY,
        M33 = m.ZZ,
        M43 = m.ZW,
        M14 = m.WX,
        M24 = m.WY,
        M34 = m.WZ,
        M44 = m.WW
      };
    }
    
    // Converts a DirectX matrix to a Halfling matrix
    internal static Matrix dxmToHgm(Dx.Matrix m) {
      return new Matrix(m.M11, m.M21, m.M31, m.M41,
                        m.M12, m.M22, m.M32, m.M42,
                        m.M13, m.M23, m.M33, m.M43,
                        m.M14, m.M24, m.M34, m.M44);
    }
    
    #endregion
  }
  #endregion
}
