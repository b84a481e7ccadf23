/*
 * Hosts the editor's main WPF window and routes its menus, toolbar and keyboard to an
 * ApplicationViewModel, which is created only when the window has loaded. Before that event the
 * view-model field is null, so nothing that uses it may run from the constructor. The constructor
 * restores window placement and the recent-files list from ApplicationSettings. WindowOnLoaded
 * then parses command-line switches, wires view-model events, opens a document and starts a 24 ms
 * timer that drives the view model. The view model calls back through the IMainWindow members to
 * build canvases, modules, plugs and file dialogs. Closing saves the settings and detaches the
 * handlers it attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SynthEdit;
using SynthEditCli;
using CalviVia;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using CalviVia.Dialogs;
using Elsavex.Controls;
using Microsoft.Win32;

namespace Elsavex.Application
{
	public partial class MainWindow : Window, IMainWindow
	{
		/// <summary>
		/// Created in WindowOnLoaded and set to null at the end of MainWindow_Closing; the menu
		/// handlers and the SnapEnabled setter dereference it, so they only work between those two
		/// points.
		/// </summary>
		ApplicationViewModel applicationViewModel;

		/// <summary>
		/// Loaded in the constructor and written back on close; recentFiles keeps the most recent
		/// file last.
		/// </summary>
		public ApplicationSettings Settings;
		
		/// <summary>
		/// Static, so shared by every window; LoadInsertMenu replaces it with a fresh "Insert" item
		/// each time the module list is refreshed.
		/// </summary>
		public static MenuItem insertMenuStructure = null;
		/// <summary>
		/// AddRecentFile drops the oldest entry once the list grows past this count.
		/// </summary>
		static int maxRecentFiles = 16;

		/// <summary>
		/// Zero for a normal start. The command-line switches set 2 or 3 (passed to SaveAsVst), 5
		/// (plain Save) or 6 (save under a changed extension), and any non-zero value makes the
		/// window close itself after that save.
		/// </summary>
		private int autoSaveAsVst = 0;
		/// <summary>
		/// Folder given after the /autosavepresets switch; it stays null unless that switch has a
		/// following argument.
		/// </summary>
		private string autosavePresetsFolder;
		public string PresetList_Text;

		/// <summary>
		/// Folder the Open and Save As dialogs start in. It begins at the user's documents folder
		/// and follows the last folder chosen in either dialog, for this session only.
		/// </summary>
		string saveDocumentLocation;

		/// <summary>
		/// Backing list for PresetList. UpdatePresetBrowser refills it, and the Return key handler
		/// renames entries in place.
		/// </summary>
		public ObservableCollection<String> presetNames { get; private set; }

		#region DependencyProperty declarations 
		#region CanUndo DependencyProperty
		/// <summary>
		/// UpdateUndoMenus sets this together with CanRedo, UndoMenuText and RedoMenuText; it stays
		/// false until the view model first calls that method.
		/// </summary>
		public static DependencyProperty CanUndoProperty = DependencyProperty.Register("CanUndo", typeof(Boolean), typeof(MainWindow), new FrameworkPropertyMetadata(false));
		public Boolean CanUndo
		{
			get { return (Boolean)GetValue(CanUndoProperty); }
			set { SetValue(CanUndoProperty, value); }
		}
		#endregion
		#region CanRedo DependencyProperty
		public static DependencyProperty CanRedoProperty = DependencyProperty.Register("CanRedo", typeof(Boolean), typeof(MainWindow), new FrameworkPropertyMetadata(false));
		public Boolean CanRedo
		{
			get { return (Boolean)GetValue(CanRedoProperty); }
			set { SetValue(CanRedoProperty, value); }
		}
		#endregion
		#region UndoMenuText DependencyProperty
		public static DependencyProperty UndoMenuTextProperty = DependencyProperty.Register("UndoMenuText", typeof(String), typeof(MainWindow), new FrameworkPropertyMetadata("Undo"));
		public String UndoMenuText
		{
			get { return (String)GetValue(UndoMenuTextProperty); }
			set { SetValue(UndoMenuTextProperty, value); }
		}
		#endregion
		#region RedoMenuText DependencyProperty
		public static DependencyProperty RedoMenuTextProperty = DependencyProperty.Register("RedoMenuText", typeof(String), typeof(MainWindow), new FrameworkPropertyMetadata("Redo"));
		public String RedoMenuText
		{
			get { return (String)GetValue(RedoMenuTextProperty); }
			set { SetValue(RedoMenuTextProperty, value); }
		}
		#endregion

		/// <summary>
		/// Defaults to true, but WindowOnLoaded overwrites it with the saved setting.
		/// </summary>
		public static DependencyProperty SnapEnabledProperty = DependencyProperty.Register("SnapEnabled", typeof(Boolean), typeof(MainWindow), new FrameworkPropertyMetadata(true));
		public Boolean SnapEnabled
		{
			get { return (Boolean)GetValue(SnapEnabledProperty); }
			// The setter pushes the value to the view model and to the static
			// DragCanvas.SnapEnabled. WPF bindings and styles set a dependency property through
			// SetValue and skip this setter, so only code that assigns the CLR property keeps the
			// three in step. It uses applicationViewModel, so it must not run before
			// WindowOnLoaded.
			set
			{
				SetValue(SnapEnabledProperty, value);
                applicationViewModel.SetSnapEnabled(value);
                DragCanvas.SnapEnabled = value;
			}
		}

		#endregion

		/// <summary>
		/// Flag for SHAddToRecentDocs that marks the argument as a wide-character path, matching
		/// the LPWStr marshalling below.
		/// </summary>
		const uint SHARD_PATHW = 3;
		/// <summary>
		/// Window styles for the HwndSource in CreateDragCanvas, making it a visible child of the
		/// view window it is parented to.
		/// </summary>
		const int WS_CHILD = 0x40000000;
		const int WS_VISIBLE = 0x10000000;

		/// <summary>
		/// Adds a path to the Windows shell's recent-documents list; AddRecentFile calls it after
		/// updating its own list.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHAddToRecentDocs")]
		public static extern void SHAddToRecentDocs(uint uFlags, [MarshalAs(UnmanagedType.LPWStr)] string pv);

		/// <summary>
		/// Applies the saved placement. A stored WindowState of 1 means maximized, and any other
		/// stored value means normal. Handlers for Loaded, Closing and PreviewKeyDown are attached
		/// here, while all view-model work waits for Loaded.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			this.Settings = ApplicationSettings.Load();
			this.UpadateRecentFilesMenu();

			this.Top = this.Settings.WindowTop;
			this.Left = this.Settings.WindowLeft;
			this.Width = this.Settings.WindowWidth;
			this.Height = this.Settings.WindowHeight;
			if (this.Settings.WindowState == 1)
			{
				this.WindowState = WindowState.Maximized;
			}
			else
			{
				this.WindowState = WindowState.Normal;
			}
			this.Closing += this.MainWindow_Closing;
			this.Loaded += this.WindowOnLoaded;
			this.PreviewKeyDown += this.MainWindow_PreviewKeyDown;

			presetNames = new ObservableCollection<String>();
			PresetList.ItemsSource = presetNames;
            saveDocumentLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		}
		/// <summary>
		/// Creates the view model, then works in a fixed order: switches, module rescan, event
		/// wiring, bindings, menus, document open, timer, and finally the automatic save or render
		/// modes. Those modes rely on the document having been opened just before.
		/// </summary>
		private void WindowOnLoaded(object sender, RoutedEventArgs args)
		{
			applicationViewModel = new ApplicationViewModel(this);

			// Parse args
			string filenameArg = null;
			// Switches start with "/" and may come in any order. Any other argument is taken as
			// the file to open, so with several such arguments the last one wins; for example
			// "/autosavevst3 song.se1" sets mode 3 and opens song.se1.
			for(int i = 0; i < CalviVia.App.mArgs.Count();++i)
			{
				string arg = CalviVia.App.mArgs[i];
				if (arg.StartsWith("/"))
				{
					if (arg == "/autosavevst" || arg == "/autosavevst2")
						autoSaveAsVst = 2;
					if (arg == "/autosavevst3")
						autoSaveAsVst = 3;
					if (arg == "/upgrade")
						autoSaveAsVst = 5;
					if (arg == "/upgradexml")
						autoSaveAsVst = 6;
					// The folder is the next argument, which the loop then skips; without a
					// following argument the switch is ignored.
					if (arg == "/autosavepresets" && CalviVia.App.mArgs.Count() > i+1)
					{ 
						++i;
						autosavePresetsFolder = CalviVia.App.mArgs[i];
					}
					if (arg == "/autorender")
						autoRender = true;
					if (arg == "/quiet")
						quiet = true;
					if (arg == "/nowindowlimit")
						applicationViewModel.DisableWindowLimit();
				}
				else
					filenameArg = arg;
			}

			// Silent moe is nice for unit tests.
			if (quiet)
				applicationViewModel.SetQuiet();

			// rescan modules if we are a new installation that opens previously saved settings
			if (this.Settings.ProgramVersion != Assembly.GetExecutingAssembly().GetName().Version.ToString())
			{
				applicationViewModel.RescanModules();
			}

			// Handlers are attached after the module browser is initialised and detached again in
			// MainWindow_Closing; the two lists must stay matched when events are added.
			moduleBrowser.Init(applicationViewModel, this);
			applicationViewModel.DoRefreshModuleBrowserEvent += this.RefreshModuleBrowser;
			applicationViewModel.DoDeferredMessageBox += this.DeferredMessageBox;
			applicationViewModel.DoReplaceModuleEvent += this.ReplaceModuleDialog;
			applicationViewModel.DoUpdatePresetBrowserEvent += this.UpdatePresetBrowser;
			applicationViewModel.PropertyChanged += this.ApplicationViewModel_PropertyChanged;

			// Goes through the CLR setter, so the view model and DragCanvas receive the saved snap
			// setting too.
			this.SnapEnabled = this.Settings.SnapEnabled;

            var bEngineRunning = new Binding("EngineRunning");
            bEngineRunning.Source = this.applicationViewModel;
            bEngineRunning.Mode = BindingMode.OneWay;
			// One-way binding: the toggle shows the engine state, and clicking it does not write
			// back to EngineRunning through this binding.
			PowerButton.SetBinding(ToggleButton.IsCheckedProperty, bEngineRunning);

            var bTitle = new Binding("Title");
            bTitle.Source = this.applicationViewModel;
            bTitle.Mode = BindingMode.OneWay; //?? must use variable other wise causes exception
			this.SetBinding(Window.TitleProperty, bTitle);

			LoadInsertMenu();

			// When that functionality is off, the "ExportTextMenuItem" entry of the first menu and
			// the separator after it are removed. The second RemoveAt hits the separator because
			// the first removal shifted it into the same index.
			if (!applicationViewModel.EnableWavesFunctionality)
			{
				// remove menu
				MenuItem fileMenu = (MenuItem)this.mainMenu.Items[0];
				int index = 0;
				foreach(var m in fileMenu.Items)
				{
					if ((m as FrameworkElement).Name == "ExportTextMenuItem")
					{
						fileMenu.Items.RemoveAt(index); // remove menu item
						fileMenu.Items.RemoveAt(index); // remove following sep
						break;
					}
					++index;
				}
			}

			//
			// Open file passed in via command line
			//
            if (filenameArg != null)
			{
				// The file is registered as recent before opening, so it enters the list even if
				// loading fails.
				AddRecentFile(filenameArg);
				OpenFile(filenameArg);
			}
			//
			// Else, the default of open last file or previously open files
			//
			else if (applicationViewModel.LoadLastFile() || autoSaveAsVst != 0)
			{
				// Startup reopening uses a marker file to avoid a crash loop. If the marker
				// survives from an earlier run, that run died while loading the newest file, so
				// that entry is dropped and the next older one opens instead. Otherwise the marker
				// is written, the file opened and the marker deleted once OpenFile returns. IO
				// errors around the marker are ignored. This branch also runs in auto-save mode
				// even when LoadLastFile is false.
				if (this.Settings.recentFiles.Count > 0)
				{
					String crashFlag = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SynthEdit\crashed-on-load.txt");

					try
					{
						if (File.Exists(crashFlag)) // did we crashed before?
						{
							// Removes the last entry, which is the newest file. Settings are saved
							// at once unless /quiet was given, so the removal sticks even if this
							// run also crashes.
							this.Settings.recentFiles.RemoveAt(this.Settings.recentFiles.Count() - 1);
							if (!this.quiet)
								this.Settings.Save();
						}
						// Write crash flag...
						else
						{ 
							using (FileStream fs = File.OpenWrite(crashFlag))
							{
								using (StreamWriter sw = new StreamWriter(fs))
								{
									sw.Write("SynthEdit crashed while loading the most recent file.");
								}
							}
						}
					}
					catch (IOException)
					{
					}

					// Open it.
					if (this.Settings.recentFiles.Count > 0)
					{
						this.OpenFile(this.Settings.recentFiles.Last());
					}

					// OK, that worked.
					File.Delete(crashFlag);
				}
			}

			// Every 24 ms the timer calls applicationViewModel.OnTimer on the UI thread;
			// MainWindow_Closing unhooks the tick.
			dispatcherTimer = new DispatcherTimer();

			dispatcherTimer.Tick += dispatcherTimer_Tick;
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 24);
			dispatcherTimer.Start();

			// special call-backs from application VM to deal with process exec on construction or 
			// loading....
			if (autoSaveAsVst != 0)
			{
				// Mode 6 saves under the current name with its ".se1" part replaced by a new
				// extension. A name without ".se1" is left unchanged by Replace, so the save then
				// goes to the same path.
				if (6 == autoSaveAsVst)
				{
					string fileName = applicationViewModel.GetFileName().Replace(".se1", ".synthedit");
					applicationViewModel.SaveAs(fileName);
				}
				else if (5 == autoSaveAsVst)
				{
					applicationViewModel.Save();
				}
				else
					applicationViewModel.SaveAsVst(autoSaveAsVst, autosavePresetsFolder);

				// exit on completion
				this.Dispatcher.BeginInvoke(new Action(this.Close), DispatcherPriority.ApplicationIdle);
			}

			if (autoRender)
			{
				// Auto-render is set up for 44100 Hz stereo. The engine stops itself when done,
				// and ApplicationViewModel_PropertyChanged then closes the window.
				int sr = 44100;
				int n_chans = 2;
				applicationViewModel.SetAutoRender(sr, n_chans); // Sets up engine to render wav to a file.
				applicationViewModel.EngineRunning = true; // Will stop engine on completion
			}
		}

		/// <summary>
		/// Set by /autorender and /quiet; quiet also keeps settings from being saved.
		/// </summary>
		private bool autoRender = false;
		private bool quiet = false;

		/// <summary>
		/// Closes the window when the engine stops during an auto-render run; in normal use a
		/// stopped engine does nothing here.
		/// </summary>
		private void ApplicationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "EngineRunning")
			{
				if (!applicationViewModel.EngineRunning && autoRender)
				{
					this.Dispatcher.BeginInvoke(new Action(this.Close), DispatcherPriority.ApplicationIdle);
				}
			}
		}
        DispatcherTimer dispatcherTimer;
		void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			this.applicationViewModel.OnTimer();
		}

		private void LoadInsertMenu()
		{
            // A new root item is built each time rather than clearing the old one, so anything
            // still holding the previous static value keeps the old menu.
            insertMenuStructure = new MenuItem() { Header = "Insert" };
            this.applicationViewModel.PopulateInsertMenu(insertMenuStructure);
		}

		// event comes from dll....
		void RefreshModuleBrowser(object sender, EventArgs e)
		{
			// Rebuilds the browser and then the Insert menu, both from the current module list.
			ModuleBrowser.RefreshModuleBrowser(applicationViewModel, this, moduleBrowser);
			LoadInsertMenu();
		}

		void ReplaceModuleDialog(object sender, EventArgs e)
		{
			// e must be a ModuleEventArgs; its handle and moduleId choose the module the modal
			// dialog replaces.
			var event_args = e as ModuleEventArgs;

			var dlgReplace = new ReplaceDialog(applicationViewModel, event_args.handle, event_args.moduleId);
			dlgReplace.Owner = this;
            dlgReplace.ShowDialog();
		}

		void UpdatePresetBrowser(object sender, EventArgs e)
		{
			// The view model passes the preset names as sender and the index to select in the
			// event args' handle. Clearing the collection makes the list raise SelectionChanged
			// with -1 before the new index is set.
			List<string> presets = sender as List<string>;
			int handle = (e as ModuleEventArgs).handle;

            presetNames.Clear();
			foreach (string s in presets)
			{
				presetNames.Add(s);
			}

			// setSelected preset
			PresetList.SelectedIndex = handle;
		}

		public delegate void InvokeDelegate(String msg, int flags);

		public void InvokeMethod(string msg, int flags)
		{
			MessageBox.Show(this, msg);
		}

		// during events when engine is running or whatever....
		void DeferredMessageBox(object sender, MessageBoxEventArgs args)
		{
			// BeginInvoke returns at once, so the caller is not blocked by the modal box. Send
			// priority puts the box ahead of other queued dispatcher work.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new InvokeDelegate(InvokeMethod), args.text, args.flags);
		}

		/// <summary>
		/// Builds the editing canvas for one container view and hosts it in a new Win32 child
		/// window of viewHandle, returned through source. The canvas is wrapped in an
		/// AdornerDecorator so adorners drawn over it have a layer. DocumentPane is then told about
		/// the frame and its source.
		/// </summary>
		public Canvas CreateDragCanvas(ContainerViewModel svm, IntPtr viewHandle, IntPtr frameHandle, ref HwndSource source)
		{
			var dragCanvas = new DragCanvas(svm, frameHandle, this.applicationViewModel);
			int gridW = 12; // Must match Grid-W in SeviceView.
			int maxSize = 7000;
			int minSize = 1000;

			System.Windows.Size section = svm.GetBounds();

			// Adds a 1000-unit margin to the content bounds, rounds down to the grid, then clamps the
			// result to 1000..7000. For example, a width of 500 gives 1500, a width of 505 gives
			// 1500 too, a width of 6500 gives 7000, and an empty bounds of 0 gives 1000.
			section.Width = Math.Max(minSize, Math.Min(maxSize, Math.Floor((section.Width+1000) / gridW) * gridW));
			section.Height = Math.Max(minSize, Math.Min(maxSize, Math.Floor((section.Height + 1000) / gridW) * gridW));

			dragCanvas.Height = section.Height;
			dragCanvas.Width = section.Width;

			var decorator = new System.Windows.Documents.AdornerDecorator();
			decorator.Child = dragCanvas;

			// The child window starts at 10 by 10 pixels, with viewHandle as its parent.
			HwndSourceParameters sourceparams = new HwndSourceParameters("");
			sourceparams.Height = 10;
			sourceparams.Width = 10;
			sourceparams.ParentWindow = viewHandle;
			sourceparams.WindowStyle = WS_VISIBLE | WS_CHILD;

			source = new HwndSource(sourceparams);
			source.RootVisual = decorator;

            this.DocumentPane.OnCanvasAdded( frameHandle, source );

			return dragCanvas;
		}

		/// <summary>
		/// Rebuilding the views is skipped when the same view model is already shown. Passing null
		/// empties both lists; OpenFile, New and Close do this before the document changes.
		/// </summary>
		public void ShowProperties(CugViewModel datacontext)
		{
			if (modulePropertyPane.DataContext == datacontext)
				return;

			modulePropertyPane.DataContext = datacontext;
			if (datacontext != null)
			{
				// Each list gets its own ListCollectionView, so the filter and the Name sort here
				// apply only to that view and not to the underlying collections.
				ListCollectionView NewView = new ListCollectionView( datacontext.Plugs_ );
				NewView.Filter = PropertiesPaneHelper.FilterPropertyPlugs;
				modulePropertyPane.ModulePlugs.ItemsSource = NewView;

				// params...
				NewView = new ListCollectionView( datacontext.Parameters );
				NewView.Filter = PropertiesPaneHelper.FilterParameters;
				NewView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
				modulePropertyPane.ModuleParameters.ItemsSource = NewView;
			}
			else
			{
				modulePropertyPane.ModulePlugs.ItemsSource = null;
				modulePropertyPane.ModuleParameters.ItemsSource = null;
            }
		}

		public StackPanel CreateModule(CugViewModel model)
		{
			return new Elsavex.Controls.Module(model);
		}

		public UserControl CreateStructureGroup(CugViewModel model)
		{
			// A group with no size at all gets 200 by 200; if only one side is zero, both are left
			// as they are.
			if (model.Width == 0 && model.Height == 0 )
				model.Width = model.Height = 200.0;
			
			return new StructureGroup(model);
		}
		
		public UserControl CreateJunction(CugViewModel model)
		{
			return new NodeControl(model);
		}

		public void ActivateFrame(FrameworkElement WpfObject_)
		{
			// The element must sit directly on a DragCanvas; any other parent makes the cast null.
			var dragcanvas = WpfObject_.Parent as DragCanvas;
			dragcanvas.ActivateFrameWindow();
		}

		public FrameworkElement CreatePlug(PlugViewModel pvm, int docObHandle, int plugIdx)
		{
			return new Plug(pvm, docObHandle, plugIdx);
		}

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			// Arrow keys call DoDragging on the focused DragCanvas with a one-unit step, e.g. Left
			// gives (-1, 0). Marking the event handled keeps WPF from also using the arrow for
			// focus navigation. Other keys, and other focused elements, pass through untouched.
			if (!(Keyboard.FocusedElement is DragCanvas))
				return;

            switch (e.Key)
            {
                case Key.Left:
					(Keyboard.FocusedElement as DragCanvas).DoDragging(-1,0);
					break;
                case Key.Right:
					(Keyboard.FocusedElement as DragCanvas).DoDragging(1, 0);
					break;
                case Key.Up:
					(Keyboard.FocusedElement as DragCanvas).DoDragging(0, -1);
					break;
                case Key.Down:
					(Keyboard.FocusedElement as DragCanvas).DoDragging(0, 1);
					break;
                default:
                    return;
            }

            e.Handled = true;
        }

		// FILE....
		#region File Menu
		private void New_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.ShowProperties( null );

            this.applicationViewModel.OnFileNew();
		}

		private void OpenFile(String filename)
		{
			// The properties pane is cleared first so it no longer shows a module of the old
			// document. After a successful open, any load warnings are shown and the engine starts
			// if the document asks for it.
			this.ShowProperties( null );

            if (this.applicationViewModel.OpenDocumentFile(filename))
			{
				// see if there are any warnings from loading process...
				string openComment = this.applicationViewModel.GetOpenComment();
				if (openComment.Count() > 0)
					MessageBox.Show(openComment);

				if( this.applicationViewModel.PlayOnStartup())
                    this.applicationViewModel.EngineRunning = true;
			}
		}
		
		private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Configure open file dialog box
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.InitialDirectory = saveDocumentLocation;
			dlg.DefaultExt = ".se1"; // Default file extension
			dlg.Filter = "SynthEdit documents (.se1)|*.se1"; // Filter files by extension
			dlg.Filter += "|SynthEdit Backups (*.se1backup)|*.se1backup";

			// Show open file dialog box
			Nullable<bool> result = dlg.ShowDialog();
			// Cancelling changes nothing. A chosen file updates the start folder and the recent
			// list, and then opens.
			if (result == true)
			{
				// Open document
				String filename = dlg.FileName;
				saveDocumentLocation = System.IO.Path.GetDirectoryName(dlg.FileName);

				AddRecentFile(filename);
				OpenFile(filename);
			}
		}

		private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.ShowProperties( null );
			this.applicationViewModel.DoFileClose();
		}

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            String filename = this.applicationViewModel.Save();
            // Save returns an empty string when nothing was written, and the recent list is then
            // left as it was.
            if (filename != "")
                AddRecentFile(filename);
        }
		private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			// The dialog suggests the current document's name without its extension, or "Project"
			// when there is none.
			dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(this.applicationViewModel.GetFileName()); // Default file name
			if (dlg.FileName == "") dlg.FileName = "Project";
			dlg.InitialDirectory = saveDocumentLocation;
			dlg.DefaultExt = ".se1"; // Default file extension
			dlg.Filter = "SynthEdit projects (*.se1)|*.se1"; // Filter files by extension

			// Show save file dialog box
			Nullable<bool> result = dlg.ShowDialog();
			if (result == true)
			{
				// Save document
				String filename = dlg.FileName;
				saveDocumentLocation = System.IO.Path.GetDirectoryName(dlg.FileName);

				AddRecentFile(filename);
				this.applicationViewModel.SaveAs(filename);
			}
		}

		private void HelpAbout_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// get rid of build numbers...
			var s = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			string versionNumber;
            string fullver = s.Substring(0, s.IndexOf(".", 5));
			versionNumber = fullver.Substring(0, s.IndexOf(".", 3));
			string buildNumber = fullver.Substring(s.IndexOf(".", 2) + 1);

			dlgHelpAbout dlg = new dlgHelpAbout(versionNumber + " Build: " + buildNumber , versionNumber,applicationViewModel.isStoreApp());
			dlg.Owner = this;
			dlg.UserName.Text = this.applicationViewModel.RegisteredUser();
			dlg.ModuleCount.Text = "Modules Available: " + this.applicationViewModel.ModuleCount().ToString();
			dlg.Show();
		}

		private void AddRecentFile(String filename)
		{
			// Removing before adding moves an existing entry to the end instead of listing it
			// twice. Past 16 entries the oldest, at index 0, is dropped, and the menu and the
			// shell's recent list are then updated.
			this.Settings.recentFiles.Remove(filename);
			this.Settings.recentFiles.Add(filename);

			if (this.Settings.recentFiles.Count > maxRecentFiles)
				this.Settings.recentFiles.RemoveAt(0); //trim to max

			this.UpadateRecentFilesMenu();
			SHAddToRecentDocs (SHARD_PATHW, filename);
		}

		private void UpadateRecentFilesMenu()
		{
			// Rebuilds the block between the items named RecentFilesTop and RecentFilesBottom. The
			// first loop counts the items after Top and before Bottom, and the next loop removes
			// them. Each file is then inserted just below Top, so the list, stored oldest first,
			// shows newest first. Without a Top item the count stays -1, nothing is removed and
			// entries go to the top of the menu.
			var fileMenu = (MenuItem)this.mainMenu.Items[0];

			// remove old files
			int startRemove = -1, startAt =0, index=0;
			foreach(var menuItem in fileMenu.Items)
			{
				if ((menuItem as FrameworkElement).Name == "RecentFilesBottom")
					break;
			
				if (startRemove >= 0)
					++startRemove;

				if ((menuItem as FrameworkElement).Name == "RecentFilesTop")
				{
					startRemove = 0;
					startAt = index+1;
	            }
				++index;
			}

			for (int i = 0; i < startRemove; ++i)
				fileMenu.Items.RemoveAt(startAt);

            foreach (var file in this.Settings.recentFiles)
			{
				var subItem = new MenuItem();
				subItem.Header = file;
				fileMenu.Items.Insert(startAt, subItem);
				subItem.Click += OpenRecentDocument;
			}
		}

		private void OpenRecentDocument(object sender, RoutedEventArgs args)
		{
			MenuItem clickedMenu = sender as MenuItem;
			// Opens the file named by the item's header, then moves that file to the newest
			// position.
			OpenFile(clickedMenu.Header as String);

			AddRecentFile(clickedMenu.Header as String);
		}

		private void ReloadCurrentProject ()
		{
			// Closes the document and reopens the newest recent entry, if there is one.
			Close_Executed(null,null);

			if (this.Settings.recentFiles.Count > 0)
			{
				this.OpenFile(this.Settings.recentFiles.Last());
			}
		}

		private void SaveAsVst_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// do not pas autosave2 in normal use
			string presetDir = "";

			// A successful export queues a close and reopen at Background priority, so the reload
			// runs after the current command has finished.
			if (this.applicationViewModel.SaveAsVst(0, presetDir))
			{
				// reload current project
				this.Dispatcher.BeginInvoke(new Action(ReloadCurrentProject), DispatcherPriority.Background);
			}
		}
		#endregion
		#region Ext Menu
		private void Properties_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.DocumentProperties();
		}
		#endregion
		#region Exit Menu
		private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}
		#endregion
		#region Edit Menu
		private IntPtr CurrentFrame()
		{
			return this.DocumentPane.GetFrame();
		}

        public void DropModule(string uniqueid)
        {
            Point pt = new Point();

			// GetViewUnderMouse fills pt and returns the view under the pointer, or IntPtr.Zero,
			// in which case nothing is inserted. The device transform gives the display scale
			// passed along with pt, e.g. 1.5 on each axis at 144 DPI.
			IntPtr hView = this.DocumentPane.GetViewUnderMouse( ref pt );
			
			if (hView != IntPtr.Zero)
            {
				// need to calc dpi and pass that to insert module.
				var source = PresentationSource.FromVisual(this);
				double dpiX = source.CompositionTarget.TransformToDevice.M11;
				double dpiY = source.CompositionTarget.TransformToDevice.M22;
				this.applicationViewModel.InsertModule(hView, uniqueid, pt, dpiX, dpiY);

				applicationViewModel.ActivateFrameWindow(hView);
            }
        }

        public void DropModuleInCurrent(string uniqueid)
        {
			// Inserts into the active frame without a pointer position, passing (-1, -1) and a
			// scale of 1; nothing happens when CurrentFrame returns IntPtr.Zero.
			IntPtr frame = this.CurrentFrame();
			if (frame != IntPtr.Zero)
			{
				applicationViewModel.InsertModule(frame, uniqueid, new System.Windows.Point(-1.0, -1.0), 1.0, 1.0);
            }
		}

		private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Each edit command passes the frame reported by DocumentPane.GetFrame to the view
			// model.
			this.applicationViewModel.EditUndo(CurrentFrame());
		}
		private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditRedo(CurrentFrame());
		}
		private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditCut(CurrentFrame());
		}
		private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditCopy(CurrentFrame());
		}
		private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditPaste(CurrentFrame());
		}
		private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditDelete(CurrentFrame());
		}
		private void Find_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Opens the replace dialog with handle -1 and an empty module id, unlike
			// ReplaceModuleDialog, which passes a specific module.
			ReplaceDialog dlg = new ReplaceDialog(this.applicationViewModel, -1, "");
			dlg.Owner = this;
            dlg.ShowDialog();
		}
		private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditSelectAll(CurrentFrame());
		}
		private void EditToFront_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditToFront(CurrentFrame());
		}
		private void EditToBack_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditToBack(CurrentFrame());
		}
		private void EditContain_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditContain(CurrentFrame());
		}
		private void EditPreferences_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EditPreferences();
		}
		private void EditSnapToGrid_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Uses the CLR property, so the toggle reaches the view model and DragCanvas as well.
			this.SnapEnabled = !this.SnapEnabled;
		}

		#endregion
		#region Audio Menu
		private void AudioStart_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EngineRunning = true;
		}

		private void AudioStop_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.applicationViewModel.EngineRunning = false;
		}

		private void ToggleAudioStart_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.EngineRunning = !this.applicationViewModel.EngineRunning;
		}
		
		private void DisplayPrivacyPolicy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.applicationViewModel.DisplayPrivacyPolicy();
		}
        #endregion


		// FIN
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// we do long async processes that sometimes cause reentry..... NFI but it works
			if (this.applicationViewModel.DoFileClose())
			{
				// DoFileClose returning true cancels closing; the remaining steps run only once it
				// returns false.
				e.Cancel = true;
				return;
			}

			// Handlers are removed before the view model is released, so no further event reaches
			// this window.
			this.applicationViewModel.DoRefreshModuleBrowserEvent -= this.RefreshModuleBrowser;
			this.applicationViewModel.DoDeferredMessageBox -= this.DeferredMessageBox;
			this.applicationViewModel.DoReplaceModuleEvent -= this.ReplaceModuleDialog;
			this.applicationViewModel.DoUpdatePresetBrowserEvent -= this.UpdatePresetBrowser;
			this.applicationViewModel.PropertyChanged -= this.ApplicationViewModel_PropertyChanged;

			this.dispatcherTimer.Tick -= this.dispatcherTimer_Tick;
            BindingOperations.ClearBinding(PowerButton, ToggleButton.IsCheckedProperty);

			// Save UI Settings
			this.Settings.SnapEnabled = this.SnapEnabled;

			this.Settings.WindowTop = this.Top;
			this.Settings.WindowLeft= this.Left;
			this.Settings.WindowWidth = this.Width;
			this.Settings.WindowHeight = this.Height;
			// A minimized window leaves the stored state unchanged, so the next start restores the
			// last normal or maximized state.
			if (this.WindowState == WindowState.Maximized)
			{
				this.Settings.WindowState = 1;
			}
			else if ( this.WindowState == WindowState.Normal )
			{
				this.Settings.WindowState = 0;
            }

			// Stored so the next start can compare versions and rescan modules after a change.
			this.Settings.ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			if (!quiet)	// avoid the timeouts that occur when changing these settings in CI/CD
				this.Settings.Save();

			e.Cancel = false;

			// OnExit runs last, after the settings are saved. The field is then null, so no
			// handler may use it after closing.
			this.applicationViewModel.OnExit();
			this.applicationViewModel = null;
		}

        public void AddView(IntPtr fw, int t, int l, int b, int r)
        {
            this.DocumentPane.AddView(fw, t, l, b, r);
        }

		public void CloseAllViews()
        {
            this.DocumentPane.closeWindows();
        }

        public bool ViewToFront(int objectHandle, int view_flag)
        {
            return this.DocumentPane.ViewToFront(objectHandle, view_flag);
        }

        public int closeExcessWindows()
        {
            return this.DocumentPane.closeExcessWindows();
        }

		// if Initialize fails hWnd is null
		public IntPtr MainWindowHandle()
		{
			WindowInteropHelper helper = new WindowInteropHelper(this); // get the main window..
			return helper.Handle;
		}

		public int GetApproximateModuleFillColor()
		{
			// Averages the two resource colours channel by channel and packs them with red in the
			// low byte, green next and blue above; e.g. red values 200 and 100 give 150 in bits 0
			// to 7. FindResource throws if either resource is missing.
			Color col = (Color)this.FindResource("moduleColor");
			Color col2 = (Color)this.FindResource("moduleFillFadeEnd");
			int r = (col.R + col2.R) / 2;
			int g = (col.G + col2.G) / 2;
			int b = (col.B + col2.B) / 2;
			return r+(g<<8)+(b<<16);
		}

		public void UpdateUndoMenus(bool p_CanUndo, bool p_CanRedo, String undo_description, String redo_description)
		{
			this.CanUndo = p_CanUndo;
			this.CanRedo = p_CanRedo;
			this.UndoMenuText = undo_description;
			this.RedoMenuText = redo_description;
		}

		private void OnlineQA_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.editor-site.example/qa/");
		}
		private void OnlineNews_Click(object sender, RoutedEventArgs e)
		{
            System.Diagnostics.Process.Start("https://groups.io/g/example-group");
        }

		private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "synthedit.chm");
		}

		/// <summary>
		/// Shows an open or save dialog for one file type and returns true when the user confirms,
		/// with filename replaced by the choice. Paths under the type's default folder come back
		/// relative to it, and other paths stay absolute.
		/// </summary>
		public bool FileDialog(bool isOpenDialog, string extension, ref string filename )
		{
			Microsoft.Win32.FileDialog dlg;
			// The open dialog accepts names of files that do not exist yet.
			if (isOpenDialog)
            {
				dlg = new Microsoft.Win32.OpenFileDialog();
				(dlg as OpenFileDialog).CheckFileExists = false;
			}
			else
				dlg = new Microsoft.Win32.SaveFileDialog();
				
			// find file extentions..
			folderInfo info = applicationViewModel.getFolderInfo(extension);
			
			dlg.FileName = filename;
			dlg.DefaultExt = extension; // Default file extension
			
			// i did not hack this..
			if (extension == "sfz" && applicationViewModel.EnableWavesFunctionality)
				dlg.Filter = String.Format("{0} (*.{1},*.wsf)|*.{1};*.wsf|All Files (*.*)|*.*", info.description, info.extention);
			else if (extension == "bmp")
				dlg.Filter = String.Format("{0} (*.{1},*.png)|*.{1};*.png|All Files (*.*)|*.*", info.description, info.extention);
			else if (extension == "")
				dlg.Filter = "All Files (*.*)|*.*";
			else
				dlg.Filter = String.Format("{0} (*.{1})|*.{1}|All Files (*.*)|*.*", info.description, info.extention);

			// Forward slashes become backslashes before the folder part is cut at the last
			// backslash; a bare name gives an empty folder.
			filename = filename.Replace('/', '\\');
            string FullPath = "";
            int lpos = filename.LastIndexOf('\\');
            if (lpos > -1)
			{
				FullPath = filename.Substring(0, lpos);
			}

			// An empty filename starts the dialog in the folder last used for this type. A folder
			// without a drive colon counts as relative and is joined to the default path, with bmp
			// files first placed under skins\default. Only a folder that exists becomes the
			// starting folder.
			string DefaultPath = applicationViewModel.getDefaultPath(extension);
            
			// figure out path, try current folder, or default path is set
			if (filename == "")
				FullPath = info.current_folder;
            else if (FullPath.IndexOf(':') < 0)
			{
				if (extension == "bmp")
					FullPath = System.IO.Path.Combine("skins\\default", FullPath);

				FullPath = System.IO.Path.Combine(DefaultPath, FullPath);
			}

			// still need to check it exsists...
			if (System.IO.Directory.Exists(FullPath)) // Check if dir already exists
				dlg.InitialDirectory  = FullPath;

			Nullable<bool> result = dlg.ShowDialog();
			if (result == true)
			{
				// Save document
				filename = dlg.FileName;

				// store path to current..
				applicationViewModel.setFolderInfoCurrent(info.extention, System.IO.Path.GetDirectoryName(filename));

				// When the chosen path begins with the default path, ignoring case, the prefix is
				// stripped; bmp files keep only their file name. For default "C:\Lib" and choice
				// "C:\Lib\Sub\a.wav", the result is "\Sub\a.wav", which TrimStart turns into
				// "Sub\a.wav".
				if (DefaultPath.Length <= filename.Length)
				{
					string comparePath = filename.Substring(0, DefaultPath.Length);
					if (String.Compare(DefaultPath, comparePath, true) == 0) // de we strip off default path?
					{
						if (extension == "bmp")
							filename = System.IO.Path.GetFileName(filename);
						else
							filename = filename.Substring(DefaultPath.Length);
					}
				}

				filename = filename.TrimStart('\\');
            }
			return result == true;
		}
		#region Extra menu
		private void ExportWaves_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Exports the current document into the folder chosen in the dialog, which starts at
			// the document's folder. ExportWaves fills the seven strings by reference, and each
			// write result is appended to the message shown at the end.
			dlgExportWaves dlg = new dlgExportWaves();
			dlg.Owner = this;
			dlg.PluginFolder.Text = System.IO.Path.GetDirectoryName( this.applicationViewModel.GetFileName());

            if (dlg.ShowDialog() == false)
                return;

            WavesFileHelper fileHelper = new WavesFileHelper(dlg.PluginFolder.Text);

			string plugin_csv = "";
			string gui_constants = "";
			string plugin_constants = "";
			string snapshot_constants = "";
			string plugin_h = "";
			string param_h = "";
			string ParamConstants = "";
			this.applicationViewModel.ExportWaves(fileHelper.outputFolder, ref plugin_csv, ref plugin_h, ref gui_constants, ref param_h, ref plugin_constants, ref snapshot_constants, ref ParamConstants);

			string messages = "Exported.\n";
			messages += fileHelper.writeFile(plugin_csv, fileHelper.DspFile);

			// When isJuce is set, only the parameter XML is written besides the DSP file.
			// Otherwise headers are written too unless the DSP-only box is ticked, and bundles
			// skip the snapshot and child-plugin headers.
			if (fileHelper.isJuce)
			{
				messages += fileHelper.writeFile(ParamConstants, @"Resources\parameters.se.xml");
			}
			else
			{

				bool? dspOnly = dlg.DspOnly.IsChecked;
				if (dspOnly == false)
				{
					// write in directly to project... 
					// constants address
					if (!fileHelper.isBundle)
					{
						if (snapshot_constants.Length > 0)
							messages += fileHelper.writeFile(snapshot_constants, @"Code\Plugin\snapshots.h");
						if (plugin_constants.Length > 0)
							messages += fileHelper.writeFile(plugin_constants, @"Code\Plugin\childPlugins.h");
						else
							messages += "(No child Plugins)\n";
					}

					// The two placeholders are replaced with the file helper's AlgName and AlgType
					// before the preset file is written.
					gui_constants = gui_constants.Replace("INSERT-PLUGIN-NAME", fileHelper.AlgName);
					gui_constants = gui_constants.Replace("INSERT-ALG-CODE", fileHelper.AlgType);
					messages += fileHelper.writeFile(gui_constants, fileHelper.PresetFile);

					messages += fileHelper.WriteParamFile(param_h);
					messages += fileHelper.WriteGuiFile(plugin_h);
				}
			}
			MessageBox.Show(messages);
		}

		private void PresetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // Typing a name keeps the selection (no text search); -1 comes only while the list
            // is refilled or an entry is replaced, and is passed on as it is.
            applicationViewModel.setPreset(PresetList.SelectedIndex);
        }

		private void PresetPrev_Click(object sender, RoutedEventArgs e)
		{
			// Setting SelectedIndex raises SelectionChanged, which sends the new preset to the
			// view model; the first entry is the lower limit.
			if (PresetList.SelectedIndex > 0)
				PresetList.SelectedIndex = PresetList.SelectedIndex - 1;
		}

		private void PresetNext_Click(object sender, RoutedEventArgs e)
		{
			// Stops at the last entry; with an empty list, -1 is not below -1, so nothing changes.
			if (PresetList.SelectedIndex < PresetList.Items.Count - 1)
				PresetList.SelectedIndex = PresetList.SelectedIndex + 1;
		}

		private void PresetList_KeyUp(object sender, KeyEventArgs e)
		{
            // Return renames the selected preset to the typed text, both in the view model and in
            // the list. Replacing the collection entry clears the selection, so it is set back to
            // i. Focus is cleared even when nothing is selected.
            if (e.Key == Key.Return)
			{
				if (PresetList.SelectedIndex >= 0)
				{
					int i = PresetList.SelectedIndex;
					this.applicationViewModel.setPresetName( i, PresetList.Text);

					this.presetNames[i] = PresetList.Text;
					PresetList.SelectedIndex = i;

					e.Handled = true;
				}
				Keyboard.ClearFocus();
			}
		}

		#endregion
    }
}
