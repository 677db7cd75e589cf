using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RainDropsOnScreenEffect.SharderEffect
{
    /// <summary>
    /// RainDropsOnScreen 着色器效果。
    /// </summary>
    public class RainDropsOnScreen : ShaderEffect
    {
        #region DependencyProperties

        /// <summary>
        /// Input 依赖属性。
        /// </summary>
        public static readonly DependencyProperty InputProperty
            = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(RainDropsOnScreen), 0);

        /// <summary>
        /// Gets or sets the Input buffer.
        /// </summary>
        public Brush Input
        {
            // Bound to sampler register s0 by the index given at registration. That index must
            // match the sampler the compiled .ps file reads, because WPF binds samplers by number.
            get { return (Brush)this.GetValue(InputProperty); }
            set { this.SetValue(InputProperty, value); }
        }

        /// <summary>
        /// IChannel1 依赖属性。
        /// </summary>
        public static readonly DependencyProperty IChannel1Property
            = ShaderEffect.RegisterPixelShaderSamplerProperty("IChannel1", typeof(RainDropsOnScreen), 1);

        /// <summary>
        /// Gets or sets the IChannel1 buffer.
        /// </summary>
        public Brush IChannel1
        {
            // Bound to sampler register s1. Like Input, its registration index has to match the
            // compiled shader.
            get { return (Brush)this.GetValue(IChannel1Property); }
            set { this.SetValue(IChannel1Property, value); }
        }

        /// <summary>
        /// Time 依赖属性。
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Gets or sets the Time property.
        /// </summary>
        public double Time
        {
            // Time goes to constant register c0. The double properties take c0 to c18 in the order
            // they are declared, and the shader reads them by register number rather than by name.
            // Changing an index passed to PixelShaderConstantCallback therefore feeds the value
            // into a different shader input. Nothing in this class advances Time, so a caller has
            // to change it for the effect to move. It reaches the shader as a single float, so
            // large values lose resolution: at 100000 the step between neighbouring values is
            // about 0.0078.
            get { return (double)this.GetValue(TimeProperty); }
            set { this.SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// ResolutionX 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ResolutionXProperty = DependencyProperty.Register(
            "ResolutionX",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1280D, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Gets or sets the ResolutionX property.
        /// </summary>
        public double ResolutionX
        {
            // Nothing here reads the size of the element the effect is applied to. The 1280 and
            // 1024 defaults stay in c1 and c2 until a caller sets them.
            get { return (double)this.GetValue(ResolutionXProperty); }
            set { this.SetValue(ResolutionXProperty, value); }
        }

        /// <summary>
        /// ResolutionY 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ResolutionYProperty = DependencyProperty.Register(
            "ResolutionY",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1024D, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Gets or sets the ResolutionY property.
        /// </summary>
        public double ResolutionY
        {
            get { return (double)this.GetValue(ResolutionYProperty); }
            set { this.SetValue(ResolutionYProperty, value); }
        }

        /// <summary>
        /// DiskRadius 依赖属性。
        /// </summary>
        public static readonly DependencyProperty DiskRadiusProperty = DependencyProperty.Register(
            "DiskRadius",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(3)));

        /// <summary>
        /// Gets or sets the DiskRadius property.
        /// </summary>
        public double DiskRadius
        {
            get { return (double)this.GetValue(DiskRadiusProperty); }
            set { this.SetValue(DiskRadiusProperty, value); }
        }

        /// <summary>
        /// Direction 依赖属性。
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            "Direction",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0D, PixelShaderConstantCallback(4)));

        /// <summary>
        /// Gets or sets the Direction property.
        /// </summary>
        public double Direction
        {
            get { return (double)this.GetValue(DirectionProperty); }
            set { this.SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// ImgHue 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgHueProperty = DependencyProperty.Register(
            "ImgHue",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0D, PixelShaderConstantCallback(5)));

        /// <summary>
        /// Gets or sets the ImgHue property.
        /// </summary>
        public double ImgHue
        {
            get { return (double)this.GetValue(ImgHueProperty); }
            set { this.SetValue(ImgHueProperty, value); }
        }

        /// <summary>
        /// ImgSat 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgSatProperty = DependencyProperty.Register(
            "ImgSat",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(6)));

        /// <summary>
        /// Gets or sets the ImgSat property.
        /// </summary>
        public double ImgSat
        {
            get { return (double)this.GetValue(ImgSatProperty); }
            set { this.SetValue(ImgSatProperty, value); }
        }

        /// <summary>
        /// ImgLum 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgLumProperty = DependencyProperty.Register(
            "ImgLum",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0D, PixelShaderConstantCallback(7)));

        /// <summary>
        /// Gets or sets the ImgLum property.
        /// </summary>
        public double ImgLum
        {
            get { return (double)this.GetValue(ImgLumProperty); }
            set { this.SetValue(ImgLumProperty, value); }
        }

        /// <summary>
        /// RainDensity 依赖属性。
        /// </summary>
        public static readonly DependencyProperty RainDensityProperty = DependencyProperty.Register(
            "RainDensity",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(5D, PixelShaderConstantCallback(8)));

        /// <summary>
        /// Gets or sets the RainDensity property.
        /// </summary>
        public double RainDensity
        {
            get { return (double)this.GetValue(RainDensityProperty); }
            set { this.SetValue(RainDensityProperty, value); }
        }

        /// <summary>
        /// RainSize 依赖属性。
        /// </summary>
        public static readonly DependencyProperty RainSizeProperty = DependencyProperty.Register(
            "RainSize",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(9)));

        /// <summary>
        /// Gets or sets the RainSize property.
        /// </summary>
        public double RainSize
        {
            get { return (double)this.GetValue(RainSizeProperty); }
            set { this.SetValue(RainSizeProperty, value); }
        }

        /// <summary>
        /// RainAngle 依赖属性。
        /// </summary>
        public static readonly DependencyProperty RainAngleProperty = DependencyProperty.Register(
            "RainAngle",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(100D, PixelShaderConstantCallback(10)));

        /// <summary>
        /// Gets or sets the RainAngle property.
        /// </summary>
        public double RainAngle
        {
            get { return (double)this.GetValue(RainAngleProperty); }
            set { this.SetValue(RainAngleProperty, value); }
        }

        /// <summary>
        /// RainColor 依赖属性。
        /// </summary>
        public static readonly DependencyProperty RainColorProperty = DependencyProperty.Register(
            "RainColor",
            typeof(System.Windows.Media.Color),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(11)));

        /// <summary>
        /// Gets or sets the RainColor property.
        /// </summary>
        public System.Windows.Media.Color RainColor
        {
            // The colour goes to register c11 as four components, while each double uses only one.
            get { return (System.Windows.Media.Color)this.GetValue(RainColorProperty); }
            set { this.SetValue(RainColorProperty, value); }
        }

        /// <summary>
        /// RainLum 依赖属性。
        /// </summary>
        public static readonly DependencyProperty RainLumProperty = DependencyProperty.Register(
            "RainLum",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0.25D, PixelShaderConstantCallback(12)));

        /// <summary>
        /// Gets or sets the RainLum property.
        /// </summary>
        public double RainLum
        {
            get { return (double)this.GetValue(RainLumProperty); }
            set { this.SetValue(RainLumProperty, value); }
        }

        /// <summary>
        /// WaterDropSize 依赖属性。
        /// </summary>
        public static readonly DependencyProperty WaterDropSizeProperty = DependencyProperty.Register(
            "WaterDropSize",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(15D, PixelShaderConstantCallback(13)));

        /// <summary>
        /// Gets or sets the WaterDropSize property.
        /// </summary>
        public double WaterDropSize
        {
            get { return (double)this.GetValue(WaterDropSizeProperty); }
            set { this.SetValue(WaterDropSizeProperty, value); }
        }

        /// <summary>
        /// DropDensity 依赖属性。
        /// </summary>
        public static readonly DependencyProperty DropDensityProperty = DependencyProperty.Register(
            "DropDensity",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(14)));

        /// <summary>
        /// Gets or sets the DropDensity property.
        /// </summary>
        public double DropDensity
        {
            get { return (double)this.GetValue(DropDensityProperty); }
            set { this.SetValue(DropDensityProperty, value); }
        }

        /// <summary>
        /// Imgshake 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgshakeProperty = DependencyProperty.Register(
            "Imgshake",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(1D, PixelShaderConstantCallback(15)));

        /// <summary>
        /// Gets or sets the Imgshake property.
        /// </summary>
        public double Imgshake
        {
            get { return (double)this.GetValue(ImgshakeProperty); }
            set { this.SetValue(ImgshakeProperty, value); }
        }

        /// <summary>
        /// ImgshakeSpeed 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgshakeSpeedProperty = DependencyProperty.Register(
            "ImgshakeSpeed",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0.3D, PixelShaderConstantCallback(16)));

        /// <summary>
        /// Gets or sets the ImgshakeSpeed property.
        /// </summary>
        public double ImgshakeSpeed
        {
            get { return (double)this.GetValue(ImgshakeSpeedProperty); }
            set { this.SetValue(ImgshakeSpeedProperty, value); }
        }

        /// <summary>
        /// ImgshakeRange 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ImgshakeRangeProperty = DependencyProperty.Register(
            "ImgshakeRange",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0D, PixelShaderConstantCallback(17)));

        /// <summary>
        /// Gets or sets the ImgshakeRange property.
        /// </summary>
        public double ImgshakeRange
        {
            get { return (double)this.GetValue(ImgshakeRangeProperty); }
            set { this.SetValue(ImgshakeRangeProperty, value); }
        }

        /// <summary>
        /// Lightning 依赖属性。
        /// </summary>
        public static readonly DependencyProperty LightningProperty = DependencyProperty.Register(
            "Lightning",
            typeof(double),
            typeof(RainDropsOnScreen),
            new UIPropertyMetadata(0D, PixelShaderConstantCallback(18)));

        /// <summary>
        /// Gets or sets the Lightning property.
        /// </summary>
        public double Lightning
        {
            get { return (double)this.GetValue(LightningProperty); }
            set { this.SetValue(LightningProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RainDropsOnScreen" /> class.
        /// </summary>
        public RainDropsOnScreen()
        {
            PixelShader pixelShader = new PixelShader();
            // This is a relative pack URI to the compiled shader, built into the assembly named
            // RainDropsOnScreenEffect. Renaming that assembly or moving the .ps file without
            // updating this path stops the shader from loading.
            pixelShader.UriSource = new Uri("/RainDropsOnScreenEffect;component/Resources/Effect/RainDropsOnScreen.ps", UriKind.Relative);
            this.PixelShader = pixelShader;

            // WPF calls a property's change callback only when its value changes, so properties
            // left at their defaults would never reach the shader. Pushing every property here
            // fills each sampler and constant register once at construction. A newly added
            // property needs its own line here as well as its registration.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(IChannel1Property);
            this.UpdateShaderValue(TimeProperty);
            this.UpdateShaderValue(ResolutionXProperty);
            this.UpdateShaderValue(ResolutionYProperty);
            this.UpdateShaderValue(DiskRadiusProperty);
            this.UpdateShaderValue(DirectionProperty);
            this.UpdateShaderValue(ImgHueProperty);
            this.UpdateShaderValue(ImgSatProperty);
            this.UpdateShaderValue(ImgLumProperty);
            this.UpdateShaderValue(RainDensityProperty);
            this.UpdateShaderValue(RainSizeProperty);
            this.UpdateShaderValue(RainAngleProperty);
            this.UpdateShaderValue(RainColorProperty);
            this.UpdateShaderValue(RainLumProperty);
            this.UpdateShaderValue(WaterDropSizeProperty);
            this.UpdateShaderValue(DropDensityProperty);
            this.UpdateShaderValue(ImgshakeProperty);
            this.UpdateShaderValue(ImgshakeSpeedProperty);
            this.UpdateShaderValue(ImgshakeRangeProperty);
            this.UpdateShaderValue(LightningProperty);
        }
    }
}
