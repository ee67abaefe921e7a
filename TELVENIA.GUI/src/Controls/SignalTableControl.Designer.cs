using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;
using Component = TELVENIA.Device.Component;

namespace TELVENIA.GUI.Controls
{
	public class SignalTableControl : PictureBox
    {
        #region Private Members

        private readonly Stopwatch _debugStopWatch = new Stopwatch();
        private int _debugNumDraws;

        private SortModeType _sortMode;
        private Bitmap _cachedImage;
        
        private SignalStoreItem _selectedSignalStoreItem;
        private Channel _selectedChannel;
        
        private Size _componentHeaderSize = new Size(16, 72);
        private Size _parentHeaderSize = new Size(80, 20);
        private int _dbcLow, _dbcMid;
        private bool _isDrawingCache = false;
        private bool _isUpdatingCache = false;
        private Size _upperLeftCornerSize;
        private bool _markCurrentParents;

        private int _cursorSize = 6;
        private Font _componentHeaderFont;
        private Font _parentHeaderFont;

        private readonly Brush[] _zoneBrushes = new Brush[] { new SolidBrush(Color.FromArgb(230, 130, 220)), new SolidBrush(Color.FromArgb(255, 174, 105)), new SolidBrush(Color.FromArgb(90, 199, 84)), new SolidBrush(Color.FromArgb(100, 157, 218)) };
        private readonly Brush[] _signalBrushes = new Brush[] { new SolidBrush(Color.FromArgb(160, 160, 160)), new SolidBrush(Color.FromArgb(224, 0, 0)), new SolidBrush(Color.FromArgb(255, 220, 1)), new SolidBrush(Color.FromArgb(30, 151, 0)) };
        private readonly Brush[] _signalBrushesUnassigned = new Brush[] { new SolidBrush(Color.FromArgb(210, 210, 210)), new SolidBrush(Color.FromArgb(224, 126, 126)), new SolidBrush(Color.FromArgb(237, 222, 126)), new SolidBrush(Color.FromArgb(139, 192, 126)) };
        private readonly Brush _noZoneBrush = new SolidBrush(Color.FromArgb(180, 255, 180)); 
        private readonly Brush _controlBrush = new SolidBrush(SystemColors.Control);
        private readonly Brush _headerTextBrush = new SolidBrush(Color.Black);
        private readonly Brush _cursorBrush = new SolidBrush(Color.OrangeRed);
        private readonly Brush _selfMarkBrush = new SolidBrush(Color.Red);
        private readonly Brush _noValueBrush = new SolidBrush(Color.FromArgb(168,168,168));
        private readonly Brush _noValueTextBrush = new SolidBrush(Color.White);
        
        private readonly Pen _parentMarkPen = new Pen(Color.Black) { Width = 2 };
        private readonly Pen _parentMarkPen2 = new Pen(Color.White) { Width = 2, DashPattern = new float[] { 1, 1, }, DashOffset = -.5f };
        private readonly Pen _outdatedParentMarkPen = new Pen(Color.FromArgb(200, 0, 30)) { Width = 2 };
        private readonly Pen _outdatedParentMarkPen2 = new Pen(Color.White) { Width = 2, DashPattern = new float[] {5, 3, 3, 3}, DashOffset = -1.5f };
        private readonly Pen _actualParentMarkPen = new Pen(Color.FromArgb(0, 60, 220)) { Width = 2 };
        private readonly Pen _actualParentMarkPen2 = new Pen(Color.White) { Width = 2, DashPattern = new float[] { 0.5f, 0.5f, 0.5f, 0.5f, 1f, 0.5f, 0.5f, 0.5f, 0.5f, 3f, .5f, .5f, 1, .5f, .5f, 3 }, DashOffset = -1.5f };
        
        private readonly StringFormat _standardStringFormat = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
        private readonly StringFormat _componentHeaderStringFormat = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };

        private Base _device;

        #endregion

        #region Constructor
        
        public SignalTableControl()
		{
			InitializeComponent();

			Image = new Bitmap(Width, Height);
			_cachedImage = new Bitmap(Width, Height);

			ComponentWidth = 16;
			ParentHeight = 20;

			_upperLeftCornerSize = new Size(_parentHeaderSize.Width, _componentHeaderSize.Height);

			MinimumSize = new Size(_parentHeaderSize.Width + _componentHeaderSize.Width, _parentHeaderSize.Height + _componentHeaderSize.Height);
			
			SizeChanged += SignalTableControl_SizeChanged;

			MouseLeave += SignalTableControl_MouseLeave;
			MouseMove += SignalTableControl_MouseMove;

			HoveredComponentChanged += SignalTableControl_HoveredComponentChanged;
			HoveredParentChanged += SignalTableControl_HoveredParentChanged;

			DoubleBuffered = true;

			SizeMode = PictureBoxSizeMode.Normal;
		}

		#endregion

		#region Public Properties

		public Base Device
		{
			get { return _device; }
			set
			{
				if(_device == value)
					return;

				_device = value;
				if (_device == null)
					return;
				_dbcLow = _device.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
				_dbcMid = _device.Parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;
			}
		}

		#endregion

		#region Private Properties

		private int VerticalMax
		{
			get { return (Width - _parentHeaderSize.Width) / _componentHeaderSize.Width; }
		}

		private IEnumerable<Component> Components
		{
            get
            {
                var comps = SelectedSignalStoreItem.GetComponents();

                switch (_sortMode)
                {
                    case SortModeType.Zone:
                        return comps.OrderBy(c => c.Zone != null ? c.Zone.Id : 0).ThenBy(c => c.Id);
                    case SortModeType.Parent:
                        return comps.OrderBy(c =>
                        {
                            var p = SelectedSignalStoreItem.GetParent(c);
                            return p == null ? uint.MaxValue : p.Id;
                        }).ThenBy(c => c.Id);
                    case SortModeType.Id:
                        return comps.OrderBy(c => c.Id);
                    default:
                        return comps;
                }
            }
		}

		private IEnumerable<IParent> Parents
		{
		    get
			{
			    if (SelectedSignalStoreItem == null) return null;
			    if (SelectedSignalStoreItem.Parents == null) return null;
				
			    var parents = SelectedSignalStoreItem.Parents;

				switch (_sortMode)
				{
					case SortModeType.Zone:
						return parents.OrderBy(p => p.Zone != null ? p.Zone.Id : 0).ThenBy(p => p.Id);
					case SortModeType.Id:
					case SortModeType.Parent:
						return parents.OrderBy(p => p.Id);
					default:
						return parents;
				}
			}
		}

		private int TableHeight
		{
			get
			{
				var parents = Parents;
				if (parents == null)
					return 0;
				return _upperLeftCornerSize.Height + (parents.Count() * _parentHeaderSize.Height);
			}
		}

		#endregion

		#region Public Methods / Properties
        
        public enum SortModeType { Id, Zone, Parent }
        public SortModeType SortMode
        {
            get { return  _sortMode; }
            set
            {
                if (_sortMode == value)
                    return;

                _sortMode = value;
                UpdateAndDraw();
            }
        }

		public SignalStoreItem SelectedSignalStoreItem
		{
			get { return _selectedSignalStoreItem; }
			set
			{
				if(ReferenceEquals(value, _selectedSignalStoreItem))
					return;

				if (_selectedSignalStoreItem != null)
				{
					_selectedSignalStoreItem.SignalStoreChanged -= _selectedSignalStoreItem_SignalStoreChanged;
					_selectedSignalStoreItem.PropertyChanged -= _selectedSignalStoreItem_PropertyChanged;
				}

				_selectedSignalStoreItem = value;

				if (_selectedSignalStoreItem != null)
				{
					_selectedSignalStoreItem.SignalStoreChanged += _selectedSignalStoreItem_SignalStoreChanged;
					_selectedSignalStoreItem.PropertyChanged += _selectedSignalStoreItem_PropertyChanged;
				}
				    
				UpdateAndDraw();
			}
		}

		public Channel SelectedChannel
		{
			get { return _selectedChannel; }
			set
			{
				if(ReferenceEquals(value, _selectedChannel))
					return;

				_selectedChannel = value;

				UpdateAndDraw();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ComponentWidth
		{
			get { return _componentHeaderSize.Width; }
			set
			{
				_componentHeaderSize.Width = value;
				_componentHeaderFont = new Font("Courier", value - 2, FontStyle.Bold, GraphicsUnit.Pixel);
				UpdateAndDraw();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ParentHeight
		{
			get { return _parentHeaderSize.Height; }
			set
			{
				_parentHeaderSize.Height = value;
				_parentHeaderFont = new Font("Courier", value - 6, FontStyle.Bold, GraphicsUnit.Pixel);
				UpdateAndDraw();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool BatchUpdate
		{
			get { return _batchUpdate; }
			set
			{
				if(value == _batchUpdate)
					return;
				
				_batchUpdate = value;

				UpdateAndDraw();
			}
		}
		private bool _batchUpdate;

		public bool MarkCurrentParents
		{
			get { return _markCurrentParents; }
			set
			{
				if(_markCurrentParents == value)
					return;

				_markCurrentParents = value;

				UpdateAndDraw();
			}
		}

		private void _selectedSignalStoreItem_SignalStoreChanged(SignalStoreItem ssi, IParent parent, Component component, Channel channel)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = () => _selectedSignalStoreItem_SignalStoreChanged(ssi, parent, component, channel);
				BeginInvoke(m);
				return;
			}

			if (!BatchUpdate)
				UpdateAndDraw();
		}

		private void _selectedSignalStoreItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = () => _selectedSignalStoreItem_PropertyChanged(sender, e);
				BeginInvoke(m);
				return;
			}

			if (!BatchUpdate)
				UpdateAndDraw();
		}

		#endregion

		#region UI Callbacks

		private void SignalTableControl_SizeChanged(object sender, EventArgs e)
		{
			if (Image != null) Image.Dispose();
			Image = new Bitmap(Width, Height);
			
			UpdateAndDraw();
		}

		private void SignalTableControl_MouseMove(object sender, MouseEventArgs e)
		{
			HoveredComponent = GetComponentAtPoint(e.Location);
            HoveredParent = GetParentAt(e.Y);
		}

		private void SignalTableControl_MouseLeave(object sender, EventArgs e)
		{
			HoveredComponent = null;
            HoveredParent = null;
		}

        private void SignalTableControl_HoveredParentChanged(SignalTableControl control, IParent parent)
		{
			UpdateAndDraw();
		}

		private void SignalTableControl_HoveredComponentChanged(SignalTableControl control, Component component)
		{
			UpdateAndDraw();
		}
		
		#endregion

		#region Public Methods

		public void UpdateAndDraw()
		{
            if (Device == null)
                return;

			try
			{
				UpdateCache();
				DrawCache();
			}
			catch (Exception)
			{}
		}

		#endregion

		#region Private Methods

		private Image DrawTable(IEnumerable<Component> components, IEnumerable<IParent> parents)
		{
			var compList = new List<Component>(components);
			var paraList = new List<IParent>(parents);

            var pictureWidth = _upperLeftCornerSize.Width + (compList.Count() * _componentHeaderSize.Width);
            var pictureHeight = _upperLeftCornerSize.Height + (paraList.Count() * _parentHeaderSize.Height);

			var bmp = new Bitmap(pictureWidth, pictureHeight);
			using (var g = Graphics.FromImage(bmp))
			{
				g.FillRectangle(_controlBrush, 0, 0, pictureWidth, pictureHeight);

                // ROW HEADERS

                int i = 0;
			    foreach(var parent in paraList)
				{
                    int y = _upperLeftCornerSize.Height + i * _parentHeaderSize.Height;

					var brush = parent.Zone == null ? _noZoneBrush : _zoneBrushes[parent.Zone.Id - 1];
					var parentRect = new RectangleF(1, y, _parentHeaderSize.Width - 2, _parentHeaderSize.Height - 1);
					g.FillRectangle(brush, parentRect);
                    
                    if (parent == HoveredParent)
                    {
                        var cursorRect = new RectangleF(1, y, _cursorSize, _parentHeaderSize.Height - 1);
                        g.FillRectangle(_cursorBrush, cursorRect);
                    }

					g.DrawString(parent.DisplayId, _parentHeaderFont, _headerTextBrush, parentRect, _standardStringFormat);
					
                    i++;
				}

                // COLUMN HEADERS

                int j = 0;
                int x;
                foreach (var component in compList)
                {
                    x = _upperLeftCornerSize.Width + j * _componentHeaderSize.Width;

                    var brush = component.Zone == null ? _noZoneBrush : _zoneBrushes[component.Zone.Id - 1];
                    var componentRect = new RectangleF(x, _componentHeaderSize.Height, _componentHeaderSize.Width, pictureHeight - _componentHeaderSize.Height);
                    g.FillRectangle(brush, componentRect);

                    using (var headerBmp = new Bitmap(_componentHeaderSize.Height - 1, _componentHeaderSize.Width - 1))
                    {
                        using (var hg = Graphics.FromImage(headerBmp))
                        {
                            hg.FillRectangle(brush, 0, 0, headerBmp.Width, headerBmp.Height);

                            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
                            hg.DrawString(component.DisplayId, _componentHeaderFont, _headerTextBrush, new RectangleF(0, 0, headerBmp.Width, headerBmp.Height), _componentHeaderStringFormat);
                        }

                        headerBmp.RotateFlip(RotateFlipType.Rotate270FlipNone);

                        g.DrawImageUnscaled(headerBmp, x, 0);
                    }

                    if (component== HoveredComponent)
                    {
                        var cursorRect = new RectangleF(x, 0, _componentHeaderSize.Width-1, _cursorSize);
                        g.FillRectangle(_cursorBrush, cursorRect);
                    }
                    
                    j++;
                }

                // VALUES
                int k = 0;
				foreach (var parent in paraList)
				{   
				    int l = 0;
					foreach (var component in compList)
					{
                        var isCurrentParent = ReferenceEquals(parent, component.Parent);

                        // ReSharper disable once UseObjectOrCollectionInitializer
						var rect = new Rectangle(_upperLeftCornerSize.Width + l * _componentHeaderSize.Width + 1, _upperLeftCornerSize.Height + k * _parentHeaderSize.Height + 1, _componentHeaderSize.Width - 2, _parentHeaderSize.Height - 2);

						if (ReferenceEquals(parent, component))
						{
							g.DrawString("X", _componentHeaderFont, _selfMarkBrush, rect, _standardStringFormat);
							DrawCell(g, rect, SignalNoisePair.SignalClass.None, false, SignalTableValidMarkerType.InvalidCell, SignalTableParentMarkerType.None, _markCurrentParents);
						    l++;
							continue;
						}

						var data = SelectedSignalStoreItem.GetComponentData(component, parent);
						if (data == null || data.Count == 0)
						{
							DrawCell(g, rect, SignalNoisePair.SignalClass.None, false, SignalTableValidMarkerType.NoValue, isCurrentParent ? SignalTableParentMarkerType.ParentCurrent : SignalTableParentMarkerType.None, _markCurrentParents);

						    l++;
							continue;
						}

						var worstChannel = _selectedChannel == null
							? SignalStoreItem.GetWorstChannel(data)
							: new KeyValuePair<Channel, SignalNoisePair>(_selectedChannel, data.ContainsKey(_selectedChannel) ? data[_selectedChannel] : SignalNoisePair.NoSignal);

						if (worstChannel.Key == null || worstChannel.Value == null)
						{
							DrawCell(g, rect, SignalNoisePair.SignalClass.None, false, SignalTableValidMarkerType.NoValue, isCurrentParent ? SignalTableParentMarkerType.ParentCurrent : SignalTableParentMarkerType.None, _markCurrentParents);
						    l++;
							continue;
						}

						var signalClass = worstChannel.Value.GetSignalClass(_dbcLow, _dbcMid);

                        var isInitialParent = ReferenceEquals(parent, SelectedSignalStoreItem.GetParent(component));

						var validMarkerType = SignalTableParentMarkerType.None;
						if (isInitialParent && isCurrentParent)
							validMarkerType = SignalTableParentMarkerType.Parent;
						else if (isInitialParent)
							validMarkerType = SignalTableParentMarkerType.ParentInitial;
						else if (isCurrentParent)
							validMarkerType = SignalTableParentMarkerType.ParentCurrent;

						DrawCell(g, rect, signalClass, SelectedSignalStoreItem.GetParent(component) != null, SignalTableValidMarkerType.None, validMarkerType, _markCurrentParents);
					    
					    l++;
					}

				    k++;
				}
			}

		    return bmp;
		}

		private void DrawMarker(Graphics target, Rectangle rect, Pen pen1, Pen pen2)
		{
			var penWidthInt = (int)pen1.Width;


			rect.Y += penWidthInt - 1;
			rect.X += penWidthInt - 1;
			rect.Height -= penWidthInt;
			rect.Width -= penWidthInt;

			target.DrawRectangle(pen1, rect);

			if (pen2 != null && pen1 != pen2)
			{
				target.DrawRectangle(pen2, rect);	
			}
			
		}

		private void UpdateCache()
		{
			if(_isUpdatingCache)
				return;

			_isUpdatingCache = true;
			_debugStopWatch.Start();

			try
			{
				var images = new List<Image>();

				// producing some bitmaps representing the current sst
				if (_selectedSignalStoreItem != null)
				{
					var comps = new List<Component>(Components);
					var paras = new List<IParent>(Parents);

					
					var k = 0;
					while (k < comps.Count() && VerticalMax > 0)
					{
						var group = comps.Skip(k).Take(VerticalMax);
						
						images.Add(DrawTable(group, paras));

					    k += group.Count();
					}
				}

				// no images were generated, clear cache bitmap
				if (images.Count == 0)
				{
					using (var g = Graphics.FromImage(_cachedImage))
					{
						g.FillRectangle(_controlBrush, 0, 0, Width, Height);
					}

					return;
				}

				// calculating total height of all generated images
				var allHeights = images.Select(t => t.Height).Aggregate((accu, h) => accu += h);
				
				// ensuring target bitmap is large enough
				if (_cachedImage != null) _cachedImage.Dispose();
				_cachedImage = new Bitmap(Width, allHeights);

				// copying the images to the cache bitmap
				using (var g = Graphics.FromImage(_cachedImage))
				{
					// erasing the content
					g.FillRectangle(_controlBrush, 0, 0, Width, Height);

					// loop handling the image copying
					var verticalOffset = 0;
					foreach (var i in images)
					{
						g.DrawImageUnscaled(i, 0, verticalOffset);
						verticalOffset += i.Height;
						
						// discard the image as soon as it has been drawn
						i.Dispose();
					}

				}
			}
			finally
			{
				_debugNumDraws++;
				_debugStopWatch.Reset();
				_isUpdatingCache = false;
			}
		}

		private void DrawCache()
		{
			if(_isDrawingCache)
				return;

			try
			{
				_isDrawingCache = true;

				using (var g = Graphics.FromImage(Image))
				{
					g.DrawImageUnscaled(_cachedImage, 0, 0);
				}
				Refresh();
			}
			finally
			{
				_isDrawingCache = false;

			}

		}

		private void OnDispose()
		{
			SelectedSignalStoreItem = null;
		}

		public void SetSize(Size newSize)
		{
			if (newSize.Equals(Size))
				return;
			Size = newSize;
		}

        public Size CalculateOptimalSize(int width)
        {
            if (SelectedSignalStoreItem == null)
                return new Size(0, 0);

			var parentCount = SelectedSignalStoreItem.Parents.Count;
			var componentCount = SelectedSignalStoreItem.Components.Count;
			
			var availableWidth = width - _parentHeaderSize.Width;
        	
			var verticalMax = availableWidth / _componentHeaderSize.Width;
			var horizontalMax = (int)Math.Ceiling(componentCount / (decimal)verticalMax);
			
			var optimalSize = new Size(_parentHeaderSize.Width + (Math.Min(verticalMax, componentCount) * _componentHeaderSize.Width),
                horizontalMax * (_componentHeaderSize.Height + _parentHeaderSize.Height * parentCount));

            return optimalSize;
        }

		public void DrawCell(Graphics target, Rectangle rect, SignalNoisePair.SignalClass signalClass, bool hasParent, SignalTableValidMarkerType validMarker, SignalTableParentMarkerType parentMarker, bool markCurrentParent)
		{
			if (validMarker == SignalTableValidMarkerType.InvalidCell)
			{
				target.DrawString("X", _componentHeaderFont, _selfMarkBrush, rect, _standardStringFormat);
			}
			else if (validMarker == SignalTableValidMarkerType.NoValue)
			{
				target.FillRectangle(_noValueBrush, rect);
				target.DrawString("X", _componentHeaderFont, _noValueTextBrush, rect, _standardStringFormat);
			}
			else
			{
				var brush = hasParent ? _signalBrushes[(int)signalClass] : _signalBrushesUnassigned[(int)signalClass];
								
				target.FillRectangle(brush, rect);
			}
		    
            if (markCurrentParent)
            {
                switch (parentMarker)
                {
                    case SignalTableParentMarkerType.Parent:
                        DrawMarker(target, rect, _parentMarkPen, _parentMarkPen2);
                        break;
                    case SignalTableParentMarkerType.ParentCurrent:
                        DrawMarker(target, rect, _actualParentMarkPen, _actualParentMarkPen2);
                        break;
                    case SignalTableParentMarkerType.ParentInitial:
                        DrawMarker(target, rect, _outdatedParentMarkPen, _outdatedParentMarkPen2);
                        break;
                }
            }
		    else
                switch (parentMarker)
                {
                    case SignalTableParentMarkerType.Parent:
                    case SignalTableParentMarkerType.ParentInitial:
                        DrawMarker(target, rect, _parentMarkPen, _parentMarkPen2);
                        break;
                }

		}

		public Brush GetZoneBrush(int zoneId)
		{
			if (zoneId <= 0 || zoneId >= 5)
				return _noZoneBrush;

			return _zoneBrushes[zoneId - 1];
		}

        public Component GetComponentAtPoint(Point location)
        {
            return GetComponentAtPoint(location.X, location.Y);
        }

		public Component GetComponentAtPoint(int x, int y)
        {
            if (SelectedSignalStoreItem == null)
                return null;


			var tableHeight = TableHeight;
			if (tableHeight == 0)
				return null;
            
            // get table y offset
            var tableY = y / tableHeight * VerticalMax;

            // get x offset
            var tableX = x - _upperLeftCornerSize.Width;
			if(tableX < 0)
				return null;

            var idx = tableX / _componentHeaderSize.Width + tableY;

            if (idx < 0 || idx >= Components.Count())
                return null;

            return Components.ElementAt(idx);
        }

        public IParent GetParentAt(int y)
        {
            if (SelectedSignalStoreItem == null)
                return null;

			var tableHeight = TableHeight;
			if(tableHeight == 0)
				return null;

			var yOffset = y % tableHeight;
		
			yOffset -= _upperLeftCornerSize.Height;

			if (yOffset < 0)
				return null;

			var idx = yOffset / _parentHeaderSize.Height;
            
            if (idx < 0 || idx >= Parents.Count())
                return null;

            return Parents.ElementAt(idx);
        }

		#endregion

		#region Events Public

        public enum SignalTableParentMarkerType { None, Parent, ParentCurrent, ParentInitial }
        public enum SignalTableValidMarkerType { None, InvalidCell, NoValue }
        
        public delegate void HoveredComponentChangedHandler(SignalTableControl control, Component component);
		public event HoveredComponentChangedHandler HoveredComponentChanged = (control, component) => { };

        private Component _hoveredComponent;
		public Component HoveredComponent
		{
			get { return _hoveredComponent; }
			set
			{
				if (ReferenceEquals(_hoveredComponent, value))
					return;

				_hoveredComponent = value;
				HoveredComponentChanged(this, value);
			}
		}

        public delegate void HoveredParentChangedHandler(SignalTableControl control, IParent parent);
        public event HoveredParentChangedHandler HoveredParentChanged = (control, parent) => { };

        private IParent _hoveredParent;
        public IParent HoveredParent
        {
            get { return _hoveredParent; }
            set
            {
                if (ReferenceEquals(_hoveredParent, value))
                    return;

                _hoveredParent = value;
                HoveredParentChanged(this, value);
            }
        }

		#endregion
        
        #region Disposal

        protected override void Dispose(bool disposing)
		{
			OnDispose();

			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}
        private IContainer components;

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

		#endregion
    }
}
