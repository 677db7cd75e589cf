/*
 * Wraps a compiled pixel shader, loaded from an assembly resource, as a WPF effect that can be set
 * on any element. Each public property is a dependency property tied to one shader input: Input
 * feeds sampler register 0, and every other property feeds a constant register from c0 to c24
 * through PixelShaderConstantCallback. A change from a setter, binding, style or animation is
 * copied to its register by that callback. The constructor assigns the shader and then pushes
 * every property's starting value, so the shader receives the defaults before any property is set.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace TurbulenceTunnelEffect.SharderEffect
{
    /// <summary>
    /// Keeps no fields of its own. Every setting lives in the dependency property store, so the
    /// register callbacks are the only path from these values to the shader.
    /// </summary>
    public class TurbulenceTunnel2 : ShaderEffect
    {
        /// <summary>
        /// Binds Input to sampler register s0 of the shader. When the effect is applied to an
        /// element, WPF samples that element's rendered content through this register.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(TurbulenceTunnel2), 0);

        /// <summary>
        /// The order is fixed: the shader must be loaded before the register values are pushed.
        /// </summary>
        public TurbulenceTunnel2()
        {
            // The relative pack URI "/Assembly;component/path" resolves into that assembly's
            // resources. The .ps file must therefore be compiled into the TurbulenceTunnelEffect
            // assembly as a Resource, and this path must match its location.
            PixelShader pixelShader = new PixelShader();
            pixelShader.UriSource = new Uri("/TurbulenceTunnelEffect;component/Resources/Effect/TurbulenceTunnel2.ps", UriKind.Relative);
            PixelShader = pixelShader;

            // UpdateShaderValue runs each property's callback with its current value. Without
            // these calls a register stays unset until its property first changes, so defaults
            // such as ResolutionX = 1280 would never reach the shader. A new property needs its
            // own call here.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(TimeProperty);
            UpdateShaderValue(ResolutionXProperty);
            UpdateShaderValue(ResolutionYProperty);
            UpdateShaderValue(AlphaProperty);
            UpdateShaderValue(ImgDirectionProperty);
            UpdateShaderValue(ImgUpDownReverseProperty);
            UpdateShaderValue(ImgHueProperty);
            UpdateShaderValue(ImgSatProperty);
            UpdateShaderValue(ImgLumProperty);
            UpdateShaderValue(NoiseStrengthProperty);
            UpdateShaderValue(NoiseFinalMultiplierProperty);
            UpdateShaderValue(MoveProperty);
            UpdateShaderValue(SymmetryProperty);
            UpdateShaderValue(OffSetProperty);
            UpdateShaderValue(MovespeedProperty);
            UpdateShaderValue(EffHueProperty);
            UpdateShaderValue(EffSatProperty);
            UpdateShaderValue(EffLumProperty);
            UpdateShaderValue(EffColorProperty);
            UpdateShaderValue(ForwardProperty);
            UpdateShaderValue(OffCenteringProperty);
            UpdateShaderValue(LayerCountProperty);
            UpdateShaderValue(AberrationProperty);
            UpdateShaderValue(AberrationSizeProperty);
            UpdateShaderValue(DotSizeProperty);
        }

        /// <summary>
        /// The cast cannot fail for values set through this property, because SetValue rejects
        /// anything that is not a Brush.
        /// </summary>
        public System.Windows.Media.Brush Input { get => (System.Windows.Media.Brush)GetValue(InputProperty); set => SetValue(InputProperty, value); }

        /// <summary>
        /// Time feeds register c0 and starts at 1. Nothing in this class advances it, so any motion
        /// that depends on it needs a caller to set or animate the value. The D suffix is required:
        /// Register throws if the default's type differs from the declared double.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register("Time", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(0)));

        public double Time
        {
            get
            {
                // GetValue returns object, so the stored double is unboxed here. SetValue checks
                // the type, which means only a double can be stored.
                return (double)GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);
            }
        }

        /// <summary>
        /// ResolutionX feeds register c1. Nothing here ties it to the element's real size, so it
        /// stays 1280 until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty ResolutionXProperty =
            DependencyProperty.Register("ResolutionX", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1280D, PixelShaderConstantCallback(1)));

        public double ResolutionX
        {
            get
            {
                return (double)GetValue(ResolutionXProperty);
            }
            set
            {
                SetValue(ResolutionXProperty, value);
            }
        }

        /// <summary>
        /// ResolutionY feeds register c2 and defaults to 1024. With both defaults the
        /// width-to-height ratio the shader receives is 1280 / 1024 = 1.25, whatever the element's
        /// actual size.
        /// </summary>
        public static readonly DependencyProperty ResolutionYProperty =
            DependencyProperty.Register("ResolutionY", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1024D, PixelShaderConstantCallback(2)));

        public double ResolutionY
        {
            get
            {
                return (double)GetValue(ResolutionYProperty);
            }
            set
            {
                SetValue(ResolutionYProperty, value);
            }
        }

        /// <summary>
        /// Alpha feeds register c3 and defaults to 1. The class places no range on it, so values
        /// outside 0 to 1 reach the shader unchanged.
        /// </summary>
        public static readonly DependencyProperty AlphaProperty =
            DependencyProperty.Register("Alpha", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(3)));

        public double Alpha
        {
            get
            {
                return (double)GetValue(AlphaProperty);
            }
            set
            {
                SetValue(AlphaProperty, value);
            }
        }

        /// <summary>
        /// ImgDirection feeds register c4 with a default of 0. Like every double here, it is
        /// narrowed to a float when it is written to the register.
        /// </summary>
        public static readonly DependencyProperty ImgDirectionProperty =
            DependencyProperty.Register("ImgDirection", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(4)));

        public double ImgDirection
        {
            get
            {
                return (double)GetValue(ImgDirectionProperty);
            }
            set
            {
                SetValue(ImgDirectionProperty, value);
            }
        }

        /// <summary>
        /// ImgUpDownReverse is a double rather than a bool because constant registers take numbers.
        /// It feeds c5 and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ImgUpDownReverseProperty =
            DependencyProperty.Register("ImgUpDownReverse", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(5)));

        public double ImgUpDownReverse
        {
            get
            {
                return (double)GetValue(ImgUpDownReverseProperty);
            }
            set
            {
                SetValue(ImgUpDownReverseProperty, value);
            }
        }

        /// <summary>
        /// ImgHue feeds c6 with a default of 0. Together with ImgSat (c7, default 1) and ImgLum
        /// (c8, default 0), it forms the first of two hue/saturation/luminance triples.
        /// </summary>
        public static readonly DependencyProperty ImgHueProperty =
            DependencyProperty.Register("ImgHue", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(6)));

        public double ImgHue
        {
            get
            {
                return (double)GetValue(ImgHueProperty);
            }
            set
            {
                SetValue(ImgHueProperty, value);
            }
        }

        /// <summary>
        /// ImgSat feeds register c7 and defaults to 1.
        /// </summary>
        public static readonly DependencyProperty ImgSatProperty =
            DependencyProperty.Register("ImgSat", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(7)));

        public double ImgSat
        {
            get
            {
                return (double)GetValue(ImgSatProperty);
            }
            set
            {
                SetValue(ImgSatProperty, value);
            }
        }

        /// <summary>
        /// ImgLum feeds register c8 and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ImgLumProperty =
            DependencyProperty.Register("ImgLum", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(8)));

        public double ImgLum
        {
            get
            {
                return (double)GetValue(ImgLumProperty);
            }
            set
            {
                SetValue(ImgLumProperty, value);
            }
        }

        /// <summary>
        /// NoiseStrength feeds register c9. Its default of 1.2 has no exact float form, so the
        /// shader receives about 1.2000000477.
        /// </summary>
        public static readonly DependencyProperty NoiseStrengthProperty =
            DependencyProperty.Register("NoiseStrength", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1.2D, PixelShaderConstantCallback(9)));

        public double NoiseStrength
        {
            get
            {
                return (double)GetValue(NoiseStrengthProperty);
            }
            set
            {
                SetValue(NoiseStrengthProperty, value);
            }
        }

        /// <summary>
        /// NoiseFinalMultiplier feeds register c10 and defaults to 1.
        /// </summary>
        public static readonly DependencyProperty NoiseFinalMultiplierProperty =
            DependencyProperty.Register("NoiseFinalMultiplier", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(10)));

        public double NoiseFinalMultiplier
        {
            get
            {
                return (double)GetValue(NoiseFinalMultiplierProperty);
            }
            set
            {
                SetValue(NoiseFinalMultiplierProperty, value);
            }
        }

        /// <summary>
        /// Move feeds register c11 and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty MoveProperty =
            DependencyProperty.Register("Move", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(11)));

        public double Move
        {
            get
            {
                return (double)GetValue(MoveProperty);
            }
            set
            {
                SetValue(MoveProperty, value);
            }
        }

        /// <summary>
        /// Symmetry feeds register c12 and defaults to 1. Fractional or negative values pass
        /// through unchanged.
        /// </summary>
        public static readonly DependencyProperty SymmetryProperty =
            DependencyProperty.Register("Symmetry", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(12)));

        public double Symmetry
        {
            get
            {
                return (double)GetValue(SymmetryProperty);
            }
            set
            {
                SetValue(SymmetryProperty, value);
            }
        }

        /// <summary>
        /// OffSet feeds register c13. Its default of 0.25 is exact in float, so the shader receives
        /// exactly 0.25.
        /// </summary>
        public static readonly DependencyProperty OffSetProperty =
            DependencyProperty.Register("OffSet", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0.25D, PixelShaderConstantCallback(13)));

        public double OffSet
        {
            get
            {
                return (double)GetValue(OffSetProperty);
            }
            set
            {
                SetValue(OffSetProperty, value);
            }
        }

        /// <summary>
        /// Movespeed feeds register c14 and defaults to 1.
        /// </summary>
        public static readonly DependencyProperty MovespeedProperty =
            DependencyProperty.Register("Movespeed", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(14)));

        public double Movespeed
        {
            get
            {
                return (double)GetValue(MovespeedProperty);
            }
            set
            {
                SetValue(MovespeedProperty, value);
            }
        }

        /// <summary>
        /// EffHue feeds c15 with a default of 0. It opens the second triple, followed by EffSat
        /// (c16, default 1) and EffLum (c17, default 0), which mirrors the ImgHue/ImgSat/ImgLum
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty EffHueProperty =
            DependencyProperty.Register("EffHue", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(15)));

        public double EffHue
        {
            get
            {
                return (double)GetValue(EffHueProperty);
            }
            set
            {
                SetValue(EffHueProperty, value);
            }
        }

        /// <summary>
        /// EffSat feeds register c16 and defaults to 1.
        /// </summary>
        public static readonly DependencyProperty EffSatProperty =
            DependencyProperty.Register("EffSat", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(1D, PixelShaderConstantCallback(16)));

        public double EffSat
        {
            get
            {
                return (double)GetValue(EffSatProperty);
            }
            set
            {
                SetValue(EffSatProperty, value);
            }
        }

        /// <summary>
        /// EffLum feeds register c17 and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty EffLumProperty =
            DependencyProperty.Register("EffLum", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(17)));

        public double EffLum
        {
            get
            {
                return (double)GetValue(EffLumProperty);
            }
            set
            {
                SetValue(EffLumProperty, value);
            }
        }

        /// <summary>
        /// A Color fills a whole four-component register, here c18. The default is opaque white,
        /// with alpha, red, green and blue all at 255.
        /// </summary>
        public static readonly DependencyProperty EffColorProperty =
            DependencyProperty.Register("EffColor", typeof(System.Windows.Media.Color), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(18)));

        public System.Windows.Media.Color EffColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(EffColorProperty);
            }
            set
            {
                SetValue(EffColorProperty, value);
            }
        }

        /// <summary>
        /// Forward feeds register c19 and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ForwardProperty =
            DependencyProperty.Register("Forward", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0D, PixelShaderConstantCallback(19)));

        public double Forward
        {
            get
            {
                return (double)GetValue(ForwardProperty);
            }
            set
            {
                SetValue(ForwardProperty, value);
            }
        }

        /// <summary>
        /// A Point reaches register c20 as two components, X then Y. The default puts both at 0.5,
        /// and the class does not clamp either one.
        /// </summary>
        public static readonly DependencyProperty OffCenteringProperty =
            DependencyProperty.Register("OffCentering", typeof(System.Windows.Point), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(new System.Windows.Point(0.500000, 0.500000), PixelShaderConstantCallback(20)));

        public System.Windows.Point OffCentering
        {
            get
            {
                return ((System.Windows.Point)(GetValue(OffCenteringProperty)));
            }
            set
            {
                SetValue(OffCenteringProperty, value);
            }
        }

        /// <summary>
        /// LayerCount is a double fed to register c21 with a default of 5. Nothing here rounds it,
        /// so a value such as 4.5 reaches the shader as 4.5.
        /// </summary>
        public static readonly DependencyProperty LayerCountProperty =
            DependencyProperty.Register("LayerCount", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(5D, PixelShaderConstantCallback(21)));

        public double LayerCount
        {
            get
            {
                return (double)GetValue(LayerCountProperty);
            }
            set
            {
                SetValue(LayerCountProperty, value);
            }
        }

        /// <summary>
        /// Aberration feeds register c22 and defaults to 0.25.
        /// </summary>
        public static readonly DependencyProperty AberrationProperty =
            DependencyProperty.Register("Aberration", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0.25D, PixelShaderConstantCallback(22)));

        public double Aberration
        {
            get
            {
                return (double)GetValue(AberrationProperty);
            }
            set
            {
                SetValue(AberrationProperty, value);
            }
        }

        /// <summary>
        /// AberrationSize feeds register c23 and also defaults to 0.25. Aberration and
        /// AberrationSize are separate registers, so setting one leaves the other unchanged.
        /// </summary>
        public static readonly DependencyProperty AberrationSizeProperty =
            DependencyProperty.Register("AberrationSize", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(0.25D, PixelShaderConstantCallback(23)));

        public double AberrationSize
        {
            get
            {
                return (double)GetValue(AberrationSizeProperty);
            }
            set
            {
                SetValue(AberrationSizeProperty, value);
            }
        }

        /// <summary>
        /// DotSize feeds register c24, the highest index used, and defaults to 5. Each index must
        /// be unique and must match the register the compiled shader reads; two properties on one
        /// index would overwrite each other.
        /// </summary>
        public static readonly DependencyProperty DotSizeProperty =
            DependencyProperty.Register("DotSize", typeof(double), typeof(TurbulenceTunnel2),
                new UIPropertyMetadata(5D, PixelShaderConstantCallback(24)));

        public double DotSize
        {
            get
            {
                return (double)GetValue(DotSizeProperty);
            }
            set
            {
                SetValue(DotSizeProperty, value);
            }
        }
    }
}
