/*
 * Shows an optical photo together with a thermal image overlay in a dialog, lets the user scale,
 * rotate and move the photo, and then captures the overlay's screen area as the cut-out result.
 * The constructor loads the photo. Window_Loaded fits the photo frame to the photo's aspect ratio
 * and wires one scale and one rotate transform, plus two one-shot timers. On each mouse move, the
 * edge zone under the pointer picks a resize or move mode, and the thumb drag events apply that
 * mode; the repeat buttons scale in 5% steps or rotate with acceleration. OK hides the overlay and
 * starts the capture timer, whose tick writes the screen pixels to a PNG beside the source photo,
 * or reuses an earlier image if nothing changed, and then closes the window, leaving the result in
 * CutoutOpticalImagePath and CutoutOpticalImage.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bitmap = System.Drawing.Bitmap;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// 热感图显示界面的处理程式中心
    /// </summary>
    public partial class SettingThermalImageView : Window
    {
        #region 输入处理用

        /// <summary>
        /// 光学图片的输入路径
        /// </summary>
        private string inputOticalImagePath = string.Empty;
        
        /// <summary>
        /// 是否要变更输出
        /// </summary>
        private bool outputWillBeChanged = false;

        /// <summary>
        /// 以前被读入过的光学照片路径
        /// </summary>
        private string usedOpticalImagePath;

        /// <summary>
        /// 读入的光学照片图像源
        /// </summary>
        private ImageSource opticalImageSource;

        /// <summary>
        /// 读入的热感图图像源
        /// </summary>
        private ImageSource thermalImageSource;

        #endregion


        #region 输出用

        /// <summary>
        /// 光学图片的修剪后存储路径
        /// </summary>
        public string CutoutOpticalImagePath;

        /// <summary>
        /// 修剪后的光学图像源
        /// </summary>
        public ImageSource CutoutOpticalImage;

        #endregion


        #region 内部变数

        /// <summary>
        /// 组件原本用的鼠标光标形状
        /// </summary>
        private object mouseCusorTypeMemory = Mouse.OverrideCursor;

        /// <summary>
        /// 影像的上下左右与鼠标光标右下角的边距
        /// </summary>
        private double MyPadding = 15;

        /// <summary>
        /// 倍率の上下限値
        /// </summary>
        private static double scaleLimit = 3;

        #region 光标自动隐藏用的变量

        /// <summary>
        /// 光学图像区域的光标自动隐藏计时器
        /// </summary>
        private DispatcherTimer cusorHiddenTimer = new DispatcherTimer();

        /// <summary>
        /// 光标自动隐藏计时器用的时间设定
        /// </summary>
        private TimeSpan timeSpanForHidden = new TimeSpan(0, 0, 0, 0, 16);

        #endregion

        #region 影像截取用

        /// <summary>
        /// 影像截图计时器
        /// </summary>
        private DispatcherTimer captureTimer = new DispatcherTimer();

        /// <summary>
        /// 影像截图计时器用的时间设定
        /// </summary>
        private TimeSpan timseSpanForCapture = new TimeSpan(0, 0, 0, 0, 200);

        #endregion

        #region 图片操作用

        /// <summary>
        /// 图片的扩大/缩小/旋转比例用的变形组合
        /// </summary>
        private TransformGroup transformGroupForImageBase = new TransformGroup();

        /// <summary>
        /// 图片的扩大/缩小用比例
        /// </summary>
        private ScaleTransform scaleTransformForImageBase = new ScaleTransform();

        /// <summary>
        /// 图片的旋转比例
        /// </summary>
        private RotateTransform rotateTransform = new RotateTransform();

        /// <summary>
        /// 截取的上移动点
        /// </summary>
        private bool isTopShift = false;

        /// <summary>
        /// 截取的左移动点
        /// </summary>
        private bool isLeftShift = false;

        /// <summary>
        /// 前回的水平方向的移动量
        /// </summary>
        private double pastHorizontalChange = 0;

        /// <summary>
        /// 前回的垂直方向的移动量
        /// </summary>
        private double pastVerticalChange = 0;

        /// <summary>
        /// 进入现在形状时的倍率
        /// </summary>
        private double currentScaleX = 0;

        /// <summary>
        /// 进入现在形状时的倍率
        /// </summary>
        private double currentScaleY = 0;

        /// <summary>
        /// 是否正在拖曳移动的判断值
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// 截取光标的宽
        /// </summary>
        private double wCusorBase = 0;

        /// <summary>
        /// 截取光标的高
        /// </summary>
        private double hCusorBase = 0;

        /// <summary>
        /// 按住按钮的次数
        /// </summary>
        private int repeatCount = 0;

        /// <summary>
        /// 旋转位置
        /// </summary>
        private double rotatedAngle = 0;

        /// <summary>
        /// 拖曳的起点x
        /// </summary>
        private double xStartPoint = 0;
        
        /// <summary>
        /// 拖曳的起点y
        /// </summary>
        private double yStartPoint = 0;

        #endregion

        #endregion


        #region 组件初始化函式

        /// <summary>
        /// 初始化
        /// </summary>
        public SettingThermalImageView(string _inputOpticalImagePath, string _usedOpticalImagePath, ImageSource _thermalImage)
        {
            this.InitializeComponent();

            this.inputOticalImagePath = _inputOpticalImagePath;
            this.usedOpticalImagePath = _usedOpticalImagePath;
            // The photo is decoded here, before the window is shown; LoadBitmapSync returns null
            // on any failure, and Window_Loaded then skips its whole setup.
            this.opticalImageSource = LoadBitmapSync(_inputOpticalImagePath);
            this.thermalImageSource = _thermalImage;

            // A left-button press that reaches the window moves the whole borderless dialog with
            // the mouse.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                this.DragMove();
            };
        }
        
        /// <summary>
        /// 初始化画面显示，影像显示
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a photo, no image, timer or transform is wired, so the cursor panels and the
            // capture never get their handlers.
            if (opticalImageSource != null)
            {
                // 初始影像显示大小变更
                if (this.opticalImageSource != null)
                {
                    double _imageWidth = this.opticalImageSource.Width;
                    double _imageHeight = this.opticalImageSource.Height;

                    double _outputFrameWidth = this.OptImageBase.Width;
                    double _outputFrameHeight = this.OptImageBase.Height;
                    
                    // Widens a landscape frame by the image aspect and shifts it left by half of
                    // the growth to keep it centred: for a 400×300 image in a 200×200 frame, Width
                    // becomes 266.67 and Left moves by 100 − 133.33 = −33.33.
                    if (_imageWidth > _imageHeight)
                    {
                        this.outputWillBeChanged = true;
                        this.OptImageBase.Width *= _imageWidth / _imageHeight;
                        Canvas.SetLeft(this.OptImageBase, Canvas.GetLeft(this.OptImageBase) + _outputFrameWidth / 2 - this.OptImageBase.Width / 2);
                    }
                    else if (_imageWidth < _imageHeight)
                    {
                        this.outputWillBeChanged = true;
                        // Dividing by width/height multiplies the height by height/width, so a
                        // 300×400 image turns a 200-high frame into 266.67 and moves Top up by
                        // 33.33; a square image changes nothing and leaves outputWillBeChanged
                        // false.
                        this.OptImageBase.Height /= _imageWidth / _imageHeight;
                        Canvas.SetTop(this.OptImageBase, Canvas.GetTop(this.OptImageBase) + _outputFrameHeight / 2 - this.OptImageBase.Height / 2);
                    }

                    // The Image element lives inside OptImageBase's control template, so it can
                    // only be found by name once the template has been applied, which is the case
                    // by Loaded.
                    Image _optImageObject = (Image)this.OptImageBase.Template.FindName("OptImageObject", this.OptImageBase);
                    _optImageObject.Source = this.opticalImageSource;
                }

                if (this.thermalImageSource != null)
                {
                    this.ThImageObject.Source = this.thermalImageSource;
                }

                // Both timers are stopped again in their own Tick handlers, which makes each Start
                // a single delayed call; the Closing handlers stop them so that no tick runs after
                // the window closes.
                this.cusorHiddenTimer.Interval = this.timeSpanForHidden;
                this.cusorHiddenTimer.Tick += CursorHiddenTimer;
                this.Closing += StopCursorHiddenTimer;

                this.captureTimer.Interval = this.timseSpanForCapture;
                this.captureTimer.Tick += CaptureTimer;
                this.Closing += StopCaptureTimer;

                // The size of the crop-cursor box is stored once so that later moves can centre
                // the box on the pointer with half of each dimension.
                this.wCusorBase = this.CusorBase.Width;
                this.hCusorBase = this.CusorBase.Height;

                // Scaling and rotation happen about the centre of the frame, so that resizing
                // grows the frame evenly on both sides instead of only to the right and down.
                this.OptImageBase.RenderTransformOrigin = new Point(0.5, 0.5);

                // Scale is applied before rotate, so the frame is stretched along its own axes
                // first and then turned.
                this.transformGroupForImageBase.Children.Add(this.scaleTransformForImageBase);
                this.transformGroupForImageBase.Children.Add(this.rotateTransform);

                // 显示图片与截取光标都进入旋转状态
                this.OptImageBase.RenderTransform = this.transformGroupForImageBase;
                this.CusorBase.RenderTransformOrigin = new Point(0.5, 0.5);
                // The cursor box shares the same RotateTransform instance, so every change to
                // rotateTransform.Angle turns the box and the photo together.
                this.CusorBase.RenderTransform = this.rotateTransform;
            }
        }

        #endregion

        #region 鼠标相关事件

        /// <summary>
        /// 光学照片区域的鼠标光标离开事件
        /// </summary>
        private void ImageBase_MouseLeave(object sender, MouseEventArgs e)
        {
            // The cursor panels are hidden 16 ms after the pointer leaves; CursorHiddenTimer stops
            // the timer itself.
            this.cusorHiddenTimer.Start();
        }

        /// <summary>
        /// 鼠标光标在image范围内移动
        /// </summary>
        private void ImageBase_MouseMove(object sender, MouseEventArgs e)
        {
            // While a drag is running, the zone (and so the resize mode) chosen at the start of
            // the drag stays fixed even if the pointer crosses into another zone.
            if (this.isDragging) return;

            Point _mousePos = e.GetPosition(this.OptImageBase);
            double _imageBaseWidth = this.OptImageBase.Width;
            double _imageBaseHeight = this.OptImageBase.Height;
            // GetPosition works in the frame's untransformed coordinates, so the 15-unit margin is
            // divided by the current scale to keep it about 15 screen pixels: at ScaleX 1.5 the
            // margin is 10 local units.
            double _horizontalPadding = this.MyPadding / this.scaleTransformForImageBase.ScaleX; // 横边距设定
            double _verticalPadding = this.MyPadding / this.scaleTransformForImageBase.ScaleY; // 纵边距设定

            // 鼠标光标位于右下区域
            if (_mousePos.X >= _imageBaseWidth - _horizontalPadding && _mousePos.Y >= _imageBaseHeight - _verticalPadding)
            {
                // Bottom-right and top-left are tested first with inclusive bounds; both show the
                // same diagonal cursor, and the two flags record which corner is held.
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Visible);

                // isTopShift and isLeftShift mark that the grabbed edge is the top or the left
                // one; Thumb_DragDelta flips the sign of the drag delta on those edges so that
                // dragging outward enlarges.
                this.isTopShift = false;
                this.isLeftShift = false;
            }
            // 鼠标光标位于左上区域
            else if (_mousePos.X <= _horizontalPadding && _mousePos.Y <= _verticalPadding)
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Visible);

                this.isTopShift = true;
                this.isLeftShift = true;
            }
            // 鼠标光标位于右中区域
            else if (_mousePos.X > _imageBaseWidth - _horizontalPadding && _mousePos.Y > _verticalPadding && _mousePos.Y < _imageBaseHeight - _verticalPadding)
            {
                // The side and middle zones use strict bounds on the other axis, so pointers in
                // the top-right and bottom-left corners fall through to the later branches.
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Visible);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);
                
                this.isTopShift = false;
                this.isLeftShift = false;
            }
            // 鼠标光标位于左中区域
            else if (_mousePos.X < _horizontalPadding && _mousePos.Y > _verticalPadding && _mousePos.Y < _imageBaseHeight - _verticalPadding)
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Visible);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);

                this.isTopShift = false;
                this.isLeftShift = true;
            }
            // 鼠标光标位于中下区域
            else if (_mousePos.X > _horizontalPadding && _mousePos.X < _imageBaseWidth - _horizontalPadding && _mousePos.Y > _imageBaseHeight - _verticalPadding)
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Visible);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);
                
                this.isTopShift = false;
                this.isLeftShift = false;
            }
            // 鼠标光标位于中上区域
            else if (_mousePos.X > _horizontalPadding && _mousePos.X < _imageBaseWidth - _horizontalPadding && _mousePos.Y < _verticalPadding )
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Visible);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);
                this.isTopShift = true;
                this.isLeftShift = false;
            }
            // 鼠标光标位于右上区域
            else if (_mousePos.X >= _imageBaseWidth - _horizontalPadding && _mousePos.Y <= _verticalPadding)
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                // The top-right and bottom-left corners share the other diagonal cursor, and the
                // flags tell them apart.
                this.setVisibility(this.leftDownCursorPanel, Visibility.Visible);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);

                this.isTopShift = true;
                this.isLeftShift = false;
            }
            // 鼠标光标位于左下区域
            else if (_mousePos.X <= _horizontalPadding && _mousePos.Y >= _imageBaseHeight - _verticalPadding)
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Visible);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);

                this.isTopShift = false;
                this.isLeftShift = true;
            }
            // 其他区域显示十字型光标
            else
            {
                this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
                this.setVisibility(this.crossCursorPanel, Visibility.Visible);
                this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
                this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);

                this.isTopShift = false;
                this.isLeftShift = false;
            }

            // 鼠标的范围显示光标追加
            Point _mousePosOnCursorCanvas = e.GetPosition(this.OptCanvasBase);
            // The crop-cursor box is positioned in canvas coordinates, centred on the pointer,
            // independently of the photo's transform.
            Canvas.SetTop(this.CusorBase, _mousePosOnCursorCanvas.Y - this.hCusorBase / 2);
            Canvas.SetLeft(this.CusorBase, _mousePosOnCursorCanvas.X - this.wCusorBase / 2);
        }

        #endregion

        #region 将挂着thumb的拖拽操作变成图像缩放操作

        /// <summary>
        /// 开始拖拽图片
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Blocks ImageBase_MouseMove from changing the cursor mode or the edge flags until
            // DragCompleted.
            this.isDragging = true;

            // The start point is used to compute the total pointer travel, which the cross (move)
            // mode turns into per-event steps.
            this.xStartPoint = Mouse.GetPosition(this.OptCanvasBase).X;
            this.yStartPoint = Mouse.GetPosition(this.OptCanvasBase).Y;

            // 已缩放的场合保持当前值
            this.currentScaleX = this.scaleTransformForImageBase.ScaleX;
            // The axis ratio at drag start is kept so that a corner resize preserves the aspect
            // ratio the photo had when the drag began.
            this.currentScaleY = this.scaleTransformForImageBase.ScaleY;
        }

        /// <summary>
        /// 结束拖拽图片
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Any completed drag marks the output as changed, even one that moved nothing; the
            // stored travel is reset for the next drag.
            this.outputWillBeChanged = true;
            this.pastHorizontalChange = 0;
            this.pastVerticalChange = 0;
            this.isDragging = false;
        }

        /// <summary>
        /// 执行光学照片的变形操作
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The cursor box keeps following the pointer during a drag, because
            // ImageBase_MouseMove returns early while isDragging is set.
            Point _currentMousePion = Mouse.GetPosition(this.OptCanvasBase);
            Canvas.SetTop(this.CusorBase, _currentMousePion.Y - this.hCusorBase / 2);
            Canvas.SetLeft(this.CusorBase, _currentMousePion.X - this.wCusorBase / 2);
            
            double _currentMoveX = Mouse.GetPosition(this.OptCanvasBase).X;
            double _currentMoveY = Mouse.GetPosition(this.OptCanvasBase).Y;
            // Total travel since DragStarted in canvas coordinates; only the cross mode uses it,
            // while the resize modes use the event's own delta.
            double _totalMoveX = _currentMoveX - this.xStartPoint;
            double _totalMoveY = _currentMoveY - this.yStartPoint;

            double _scaleX = this.scaleTransformForImageBase.ScaleX;
            double _scaleY = this.scaleTransformForImageBase.ScaleY;
            #region 计算扩大缩小比率

            // 水平方向扩大缩小
            if (this.horizontalCursorPanel.Visibility == Visibility.Visible)
            {
                // The change is taken relative to the unscaled frame width: with Width 200,
                // dragging the right edge 20 units right adds 0.1 to ScaleX, and dragging the left
                // edge 20 units left also adds 0.1.
                if (!this.isTopShift && this.isLeftShift) _scaleX = this.scaleTransformForImageBase.ScaleX - e.HorizontalChange / this.OptImageBase.Width;
                else _scaleX = this.scaleTransformForImageBase.ScaleX + e.HorizontalChange / this.OptImageBase.Width;
            }

            // 垂直方向扩大缩小
            else if (this.verticalCursorPanel.Visibility == Visibility.Visible)
            {
                // Same rule vertically: on the top edge an upward (negative) VerticalChange
                // increases ScaleY, and on the bottom edge a downward change increases it.
                if (this.isTopShift && !this.isLeftShift) _scaleY = this.scaleTransformForImageBase.ScaleY - e.VerticalChange / this.OptImageBase.Height;
                else _scaleY = this.scaleTransformForImageBase.ScaleY + e.VerticalChange / this.OptImageBase.Height;
            }

            // 左上右下方向
            else if (this.leftUpCursorPanel.Visibility == Visibility.Visible || this.leftDownCursorPanel.Visibility == Visibility.Visible)
            {
                // 左上位置时的扩大缩小
                if (this.isTopShift && this.isLeftShift)
                {
                    // Each corner combines the horizontal and vertical sign rules of its two
                    // edges; the final step below reduces the pair to one uniform scale.
                    _scaleX = this.scaleTransformForImageBase.ScaleX - e.HorizontalChange / this.OptImageBase.Width;
                    _scaleY = this.scaleTransformForImageBase.ScaleY - e.VerticalChange / this.OptImageBase.Height;
                }
                // 右下位置时的扩大缩小
                else if (!this.isTopShift && !this.isLeftShift)
                {
                    _scaleX = this.scaleTransformForImageBase.ScaleX + e.HorizontalChange / this.OptImageBase.Width;
                    _scaleY = this.scaleTransformForImageBase.ScaleY + e.VerticalChange / this.OptImageBase.Height;
                }
                // 右上位置时的扩大缩小
                else if (this.isTopShift && !this.isLeftShift)
                {
                    _scaleX = this.scaleTransformForImageBase.ScaleX + e.HorizontalChange / this.OptImageBase.Width;
                    _scaleY = this.scaleTransformForImageBase.ScaleY - e.VerticalChange / this.OptImageBase.Height;
                }
                // 左下位置时的扩大缩小
                else if (!this.isTopShift && this.isLeftShift)
                {
                    _scaleX = this.scaleTransformForImageBase.ScaleX - e.HorizontalChange / this.OptImageBase.Width;
                    _scaleY = this.scaleTransformForImageBase.ScaleY + e.VerticalChange / this.OptImageBase.Height;
                }
            }

            // 十字光标在Thumb原地移动
            else if (this.crossCursorPanel.Visibility == Visibility.Visible)
            {
                // The move mode shifts the thumb that raised the event by the difference between
                // this and the previous total travel, so a 30-unit drag reported as 10 and then 30
                // moves it by 10 and then 20.
                Thumb _thumb = sender as Thumb;
                if (_thumb != null)
                {
                    Canvas.SetLeft(_thumb, Canvas.GetLeft(_thumb) + _totalMoveX - this.pastHorizontalChange);
                    Canvas.SetTop(_thumb, Canvas.GetTop(_thumb) + _totalMoveY - this.pastVerticalChange);
                }

                this.pastHorizontalChange = _totalMoveX;
                this.pastVerticalChange = _totalMoveY;
                // Returns before the scale clamp, so moving never changes the scale.
                return;
            }

            #endregion

            #region 缩放比例的上下限处理
            
            // 当新的缩放比例与以前不同场合，则使用0.5倍的速度进行增减
            if (Math.Abs(_scaleX - this.scaleTransformForImageBase.ScaleX) / this.scaleTransformForImageBase.ScaleX > 0.5) _scaleX = this.scaleTransformForImageBase.ScaleX + (_scaleX - this.scaleTransformForImageBase.ScaleX) * 0.5;

            // 当新的缩放比例与以前不同场合，则使用0.5倍的速度进行增减
            if (Math.Abs(_scaleY - this.scaleTransformForImageBase.ScaleY) / this.scaleTransformForImageBase.ScaleY > 0.5) _scaleY = this.scaleTransformForImageBase.ScaleY + (_scaleY - this.scaleTransformForImageBase.ScaleY) * 0.5;

            // Before this clamp, a step larger than half the current scale has already been halved
            // (ScaleX 1 proposed 1.8 becomes 1.4); the clamp then keeps each axis within 1/3 to 3.
            _scaleX = this.scaleChangeLimitation(_scaleX, scaleLimit);
            _scaleY = this.scaleChangeLimitation(_scaleY, scaleLimit);

            if (this.leftUpCursorPanel.Visibility == Visibility.Visible || this.leftDownCursorPanel.Visibility == Visibility.Visible)
            {
                // For corners, the axis with the larger gain wins and the other axis follows from
                // the ratio at drag start: with a start of 2:1, a new ScaleX of 2.2 gives ScaleY
                // 1.1.
                if (_scaleX - this.scaleTransformForImageBase.ScaleX >= _scaleY - this.scaleTransformForImageBase.ScaleY)
                {
                    this.scaleTransformForImageBase.ScaleX = _scaleX;
                    this.scaleTransformForImageBase.ScaleY = _scaleX * (this.currentScaleY / this.currentScaleX);
                }
                else
                {
                    this.scaleTransformForImageBase.ScaleX = _scaleY * (this.currentScaleX / this.currentScaleY);
                    this.scaleTransformForImageBase.ScaleY = _scaleY;
                }
            }
            else
            {
                // Edge modes set each axis freely, so dragging an edge changes the aspect ratio,
                // and a later corner drag keeps that new ratio.
                this.scaleTransformForImageBase.ScaleX = _scaleX;
                this.scaleTransformForImageBase.ScaleY = _scaleY;
            }

            #endregion

            // Stored after scaling too, though only the move branch reads these values.
            this.pastHorizontalChange = _totalMoveX;
            this.pastVerticalChange = _totalMoveY;
        }

        #endregion

        #region 工具菜单各按钮

        /// <summary>
        /// 重复按钮的鼠标按键抬起处理
        /// </summary>
        private void RepeatButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any repeat button restarts the rotation acceleration at the slowest step.
            this.repeatCount = 0;
        }

        /// <summary>
        /// 显示预览
        /// </summary>
        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only the overlay image; its base stays visible until OK hides it.
            this.ThImageObject.Visibility = this.ThImageObject.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 扩大显示
        /// </summary>
        private void RepeatButtonExpand_Click(object sender, RoutedEventArgs e)
        {
            this.outputWillBeChanged = true;
            // Each repeat tick scales uniformly by 5% through scaleChangeForButton.
            this.scaleChangeForButton(true);
        }

        /// <summary>
        /// 缩小显示
        /// </summary>
        private void RepeatButtonShrink_Click(object sender, RoutedEventArgs e)
        {
            this.outputWillBeChanged = true;
            this.scaleChangeForButton(false);
        }

        /// <summary>
        /// 按住旋转按钮进行右旋转
        /// </summary>
        private void RepeatButtonRotateR_Click(object sender, RoutedEventArgs e)
        {
            this.outputWillBeChanged = true;
            // The angle is kept as an unbounded running total in degrees, so it can exceed 360 or
            // go below 0; RotateTransform treats it modulo a full turn.
            this.rotatedAngle = this.countingAcceleration(this.rotatedAngle, true);
            this.rotateTransform.Angle = this.rotatedAngle;
        }

        /// <summary>
        /// 按住旋转按钮进行左旋转
        /// </summary>
        private void RepeatButtonRotateL_Click(object sender, RoutedEventArgs e)
        {
            this.outputWillBeChanged = true;
            this.rotatedAngle = this.countingAcceleration(this.rotatedAngle, false);
            this.rotateTransform.Angle = this.rotatedAngle;
        }

        /// <summary>
        /// 按钮：绘制热成像
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Invoke at Send priority on the current dispatcher runs the lambda immediately on
                // this thread, so the overlay is hidden and the background is black before the
                // timer starts.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    this.ThImageObject.Visibility = Visibility.Hidden;
                    this.ThImageBase.Visibility = Visibility.Hidden;
                    this.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                }), DispatcherPriority.Send);
                // The capture runs on the timer tick 200 ms later, after the UI thread has had
                // time to render the window without the overlay.
                this.captureTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 按钮：取消绘制
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 其他循环处理函式

        /// <summary>
        /// 将Bitmap变换成BitampSource来取得
        /// </summary>
        private BitmapSource convertBitmapToBitmapSource(Bitmap _inputImage)
        {
            BitmapSource _bs;
            // The bitmap is round-tripped through an in-memory BMP, and OnLoad makes the frame
            // decode fully before the stream is disposed at the end of the using block.
            using (var memory = new MemoryStream())
            {
                _inputImage.Save(memory, ImageFormat.Bmp);
                memory.Seek(0, SeekOrigin.Begin);
                _bs = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            return _bs;
        }

        /// <summary>
        /// 隐藏所有光标
        /// </summary>
        private void CursorHiddenTimer(object sender, EventArgs e)
        {
            // Stopping first makes this a single call per MouseLeave; a later MouseLeave can start
            // it again.
            this.cusorHiddenTimer.Stop();
            this.setVisibility(this.verticalCursorPanel, Visibility.Hidden);
            this.setVisibility(this.horizontalCursorPanel, Visibility.Hidden);
            this.setVisibility(this.crossCursorPanel, Visibility.Hidden);
            this.setVisibility(this.leftDownCursorPanel, Visibility.Hidden);
            this.setVisibility(this.leftUpCursorPanel, Visibility.Hidden);
        }

        /// <summary>
        /// 停止自动隐藏光标
        /// </summary>
        private void StopCursorHiddenTimer(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on Closing, so a pending hide never fires after the window closes.
            this.cusorHiddenTimer.Stop();
        }

        /// <summary>
        /// 设定能见度
        /// </summary>
        private void setVisibility(dynamic _targetControl, Visibility _visibilityValue)
        {
            try
            {
                // The target is bound at run time, so any control with a Visibility property is
                // accepted; an object without one throws a binder exception, which the catch below
                // discards. Assigning only on a change avoids redundant layout updates on every
                // mouse move.
                if (_targetControl == null) return;
                if (_targetControl.Visibility != _visibilityValue) _targetControl.Visibility = _visibilityValue;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 限制缩放倍率处理
        /// </summary>
        private double scaleChangeLimitation(double _scale, double _limitRatio)
        {
            double _result = _scale;
            // With a limit of 3, 3.2 becomes 3 and 0.3 becomes 0.333; the lower bound is
            // inclusive, so an exact 1/3 is reassigned the same value.
            if (_scale > _limitRatio) _result = _limitRatio;
            else if (_scale <= 1/_limitRatio) _result = 1 / _limitRatio;
            return _result;
        }

        #region 影像截取处理

        /// <summary>
        /// 影像截图计时器触发处理
        /// </summary>
        private void CaptureTimer(object sender, EventArgs e)
        {
            // Stopped first so that the capture runs once per OK click.
            this.captureTimer.Stop();

            Point _dpi;
            PresentationSource presentationSource = PresentationSource.FromVisual(this.ThImageObject);
            if (presentationSource != null && presentationSource.CompositionTarget != null)
            {
                // M11 and M22 are the device-pixel scale factors, so at 150% display scaling both
                // are 1.5.
                _dpi = new Point(presentationSource.CompositionTarget.TransformToDevice.M11, presentationSource.CompositionTarget.TransformToDevice.M22);
            }
            else
            {
                _dpi = new Point(1, 1);
            }
            
            // Converts the overlay's layout width to device pixels: a width of 300 at 1.5 gives
            // 450 pixels.
            double captureWidth = this.ThImageObject.Width * _dpi.X;
            // PointToScreen already returns device pixels, so only the size needed the DPI factor;
            // the point one unit outside the overlay is the origin of the copy.
            Point captureStartPoint = this.ThImageObject.PointToScreen(new Point(-1, -1)); // 截图区域起点(左上角为起点，-1解决边框黑边)

            // The width is passed for both sides, so the captured area is always a square of the
            // overlay's width.
            if (this.exportCutoutImage((int)captureWidth, (int)captureWidth, captureStartPoint))
            {
                // Closing only on success leaves the dialog open after a failed capture, with both
                // outputs cleared.
                this.Close();
            }
            else
            {
                this.CutoutOpticalImagePath = null;
                this.CutoutOpticalImage = null;
            }

            // 更新记忆体
            GC.Collect();
            // Forces a collection pass after the GDI bitmap and its copies have been released.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// 停止影像截图计时器
        /// </summary>
        private void StopCaptureTimer(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.captureTimer.Stop();
        }
        
        /// <summary>
        /// 将过去撷取到的光学影像图转换成BitmapSource进行输出处理
        /// </summary>
        private bool exportCutoutImage(int _cutWidth, int _cutHeight, Point _cutPointOnscreen)
        {
            try
            {
                // If nothing was changed, the earlier cut-out path is preferred over the original
                // photo, and the image is reloaded from that file; if both paths are empty, it
                // still returns true and leaves the outputs as they were.
                if (this.outputWillBeChanged == false)
                {
                    if (!string.IsNullOrEmpty(this.usedOpticalImagePath))
                    {
                        this.CutoutOpticalImagePath = this.usedOpticalImagePath;
                        this.CutoutOpticalImage = LoadBitmapSync(this.usedOpticalImagePath);
                    }
                    else if (!string.IsNullOrEmpty(this.inputOticalImagePath))
                    {
                        this.CutoutOpticalImagePath = this.inputOticalImagePath;
                        this.CutoutOpticalImage = LoadBitmapSync(this.inputOticalImagePath);
                    }
                    return true;
                }

                // The bitmap is 24-bit RGB with no alpha, so the copied pixels are stored fully
                // opaque.
                using (Bitmap _bitmap = new Bitmap(_cutWidth, _cutHeight, PixelFormat.Format24bppRgb))
                {

                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_bitmap))
                    {
                        // Copies screen pixels, not the visual tree, so whatever is on screen over
                        // that area at tick time ends up in the result.
                        g.CopyFromScreen(new System.Drawing.Point((int)_cutPointOnscreen.X, (int)_cutPointOnscreen.Y), new System.Drawing.Point(0, 0), _bitmap.Size);

                        // 附上亂数对照原图档名(为了避免控制项变化时会一起变更热显图的状况)
                        string _inputFileFolderPath = Path.GetDirectoryName(this.inputOticalImagePath);
                        string _fileNameWithoutExtension = Path.GetFileNameWithoutExtension(this.inputOticalImagePath);
                        if (_inputFileFolderPath == null) _inputFileFolderPath = string.Empty;
                        // A new GUID is appended to the photo's base name in the photo's folder,
                        // so "photos/a.jpg" gives "photos/a" + GUID + ".png" and earlier cut-outs
                        // are never overwritten; if there is no folder, the file is written
                        // relative to the working directory.
                        string _imgPath = Path.Combine(_inputFileFolderPath, _fileNameWithoutExtension + Guid.NewGuid().ToString() + ".png");

                        // Saved to disk before conversion so that CutoutOpticalImagePath names an
                        // existing file when the method returns true.
                        _bitmap.Save(_imgPath);
                        this.CutoutOpticalImagePath = _imgPath;
                        // The WPF copy is made while the GDI bitmap is still alive, because the
                        // using block disposes it right afterwards.
                        this.CutoutOpticalImage = this.convertBitmapToBitmapSource(_bitmap);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception in either branch, including I/O errors on Save, is reported only
                // through the false return.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 加速度计算
        /// </summary>
        private double countingAcceleration(double _angle,bool _isUp)
        {
            // repeatCount grows with every repeat tick of either rotate button until a mouse-up
            // resets it.
            this.repeatCount += 1;
            _angle += _isUp ? 1 : -1;
            // The step is 1° for the first nine ticks, 2° from the tenth and 3° from the
            // thirtieth, so holding the button speeds up the rotation.
            if (this.repeatCount >= 10) _angle += _isUp ? 1 : -1;
            if (this.repeatCount >= 30) _angle += _isUp ? 1 : -1;
            return _angle;
        }

        /// <summary>
        /// 按钮用的扩大缩小处理
        /// </summary>
        private void scaleChangeForButton(bool _isExpand)
        {
            // The current ratio is stored so that the axis not chosen below is derived from it and
            // the aspect ratio is kept.
            this.currentScaleX = this.scaleTransformForImageBase.ScaleX;
            this.currentScaleY = this.scaleTransformForImageBase.ScaleY;

            // 缩放的比例值
            double _scale = 0.05;
            // Steps are multiplicative: 1.05 to expand and 0.95 to shrink, so each step is 5% of
            // the current scale.
            double _multiplier = _isExpand ? 1 + _scale : 1 - _scale;

            double _scaleX = this.scaleChangeLimitation(this.scaleTransformForImageBase.ScaleX * _multiplier, scaleLimit);
            double _scaleY = this.scaleChangeLimitation(this.scaleTransformForImageBase.ScaleY * _multiplier, scaleLimit);

            // Chooses the axis with the larger (or less negative) change: expanding from 2.9 and
            // 1.45 clamps X to 3 (+0.1) against Y 1.5225 (+0.0725), so X wins and Y becomes 3 ×
            // 0.5 = 1.5.
            if (_scaleX - this.scaleTransformForImageBase.ScaleX >= _scaleY - this.scaleTransformForImageBase.ScaleY)
            {
                this.scaleTransformForImageBase.ScaleX = _scaleX;
                this.scaleTransformForImageBase.ScaleY = _scaleX * (this.currentScaleY / this.currentScaleX);
            }
            else
            {
                this.scaleTransformForImageBase.ScaleX = _scaleY * (this.currentScaleX / this.currentScaleY);
                this.scaleTransformForImageBase.ScaleY = _scaleY;
            }
        }
        #endregion

        #region 将图像档案转换成图像源以进行绘制处理
        /// <summary>
        /// 同期读取影像
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public BitmapSource LoadBitmapSync(string path)
        {
            try
            {
                // The shared read, write and delete access lets other processes keep using or
                // removing the file while it is read.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // Only the first frame is decoded, and OnLoad reads all pixels before the
                    // stream closes, so the file is not locked afterwards.
                    var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                    // 转成WritableBitmap，避免闪烁
                    var wb = new WriteableBitmap(frame);
                    // Freezing makes the bitmap read-only and usable from other threads.
                    wb.Freeze();
                    return wb;
                }
            }
            catch(Exception)
            {
            }
            // Any failure, such as a null or empty path or a missing or undecodable file, is
            // turned into a null return.
            return null;
        }

        #endregion
    }
}
