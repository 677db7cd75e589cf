/*
 * Wraps a compiled pixel shader, loaded from the assembly's resources, as a WPF ShaderEffect. Each
 * double property is a dependency property whose change callback copies the value into a numbered
 * float constant register of the shader, and Input is the sampler bound to sampler register 0. The
 * constructor loads the shader and pushes each property's current value once, so the shader starts
 * from the registered defaults. EffectView writes these properties from config settings and
 * per-frame updates.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace MetalBallEffect.Shaders 
{
	public class MetalBall : ShaderEffect
	{
        public MetalBall ()
		{
			PixelShader pixelShader = new PixelShader();

            // Relative pack URI into this assembly; the .ps file must be compiled in as a resource
            // for the load to succeed.
            pixelShader.UriSource = new System.Uri("/MetalBallEffect;component/Resources/Effect/MetalBall.ps", UriKind.Relative);

			this.PixelShader = pixelShader;

			// Change callbacks fire only when a value changes, so without these calls a property
			// left at its default would never reach its register.
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(TimeProperty);
			UpdateShaderValue(ResolutionXProperty);
            UpdateShaderValue(ResolutionYProperty);
            UpdateShaderValue(DirectionProperty);

            UpdateShaderValue(UpDownReverseProperty);
            UpdateShaderValue(HueProperty);
            UpdateShaderValue(SaturationProperty);
            UpdateShaderValue(LuminosityProperty);
            UpdateShaderValue(BallSizeProperty);
            UpdateShaderValue(LightProperty);
            UpdateShaderValue(FrameLightProperty);
            UpdateShaderValue(ForwardProperty);

            UpdateShaderValue(WidthStretchProperty);
            UpdateShaderValue(HeightStretchProperty);

        }


        
		public Brush Input
		{
			get {return (Brush)GetValue(InputProperty);}
			set {SetValue(InputProperty, value);}
		}

		public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MetalBall), 0);

		public double Time
		{
			get {return (double)GetValue(TimeProperty);}
			set {SetValue(TimeProperty, value);}
		}

		/// <summary>
		/// Register c0, default 1.0; EffectView adds its speed to it on each frame.
		/// </summary>
		public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));

		public double ResolutionX
		{
			get {return (double)GetValue(ResolutionXProperty);}
			set {SetValue(ResolutionXProperty, value);}
		}

		/// <summary>
		/// Registers c1 and c2, defaults 1280 and 1024; EffectView replaces them with the view
		/// size, or 1×1 when auto size is on.
		/// </summary>
		public static readonly DependencyProperty ResolutionXProperty =DependencyProperty.Register("ResolutionX", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1280.0,PixelShaderConstantCallback(1)));
		public double ResolutionY
		{
			get {return (double)GetValue(ResolutionYProperty);}
			set {SetValue(ResolutionYProperty, value);}
		}

		public static readonly DependencyProperty ResolutionYProperty =DependencyProperty.Register("ResolutionY", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1024.0,PixelShaderConstantCallback(2)));

		public double Direction
		{
			get { return (double)GetValue(DirectionProperty); }
			set { SetValue(DirectionProperty, value); }
		}

		/// <summary>
		/// No property uses register c3; the rest follow in declaration order from c4 to c14.
		/// </summary>
		public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction", typeof(double), typeof(MetalBall), new UIPropertyMetadata(default(double), PixelShaderConstantCallback(4)));

		public double UpDownReverse
		{
			get { return (double)GetValue(UpDownReverseProperty); }
			set { SetValue(UpDownReverseProperty, value); }
		}

		public static readonly DependencyProperty UpDownReverseProperty = DependencyProperty.Register("UpDownReverse", typeof(double), typeof(MetalBall), new UIPropertyMetadata(default(double), PixelShaderConstantCallback(5)));

		public double Hue
		{
			get { return (double)GetValue(HueProperty); }
			set { SetValue(HueProperty, value); }
		}

		/// <summary>
		/// Register c6; EffectView sets it in degrees, from 0 to 360 when auto-hue cycles it.
		/// </summary>
		public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(MetalBall), new UIPropertyMetadata(default(double), PixelShaderConstantCallback(6)));

		public double Saturation
		{
			get { return (double)GetValue(SaturationProperty); }
			set { SetValue(SaturationProperty, value); }
		}

		public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(7)));

		public double Luminosity
		{
			get { return (double)GetValue(LuminosityProperty); }
			set { SetValue(LuminosityProperty, value); }
		}

		public static readonly DependencyProperty LuminosityProperty = DependencyProperty.Register("Luminosity", typeof(double), typeof(MetalBall), new UIPropertyMetadata(default(double), PixelShaderConstantCallback(8)));

		public double BallSize
		{
			get { return (double)GetValue(BallSizeProperty); }
			set { SetValue(BallSizeProperty, value); }
		}

		/// <summary>
		/// Register c9, default 2.0; EffectView sends (1000 - setting) / 100.
		/// </summary>
		public static readonly DependencyProperty BallSizeProperty = DependencyProperty.Register("BallSize", typeof(double), typeof(MetalBall), new UIPropertyMetadata(2.0, PixelShaderConstantCallback(9)));

		public double Light
		{
			get { return (double)GetValue(LightProperty); }
			set { SetValue(LightProperty, value); }
		}

		public static readonly DependencyProperty LightProperty = DependencyProperty.Register("Light", typeof(double), typeof(MetalBall), new UIPropertyMetadata(3.0, PixelShaderConstantCallback(10)));

		public double FrameLight
		{
			get { return (double)GetValue(FrameLightProperty); }
			set { SetValue(FrameLightProperty, value); }
		}

		public static readonly DependencyProperty FrameLightProperty = DependencyProperty.Register("FrameLight", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(11)));

		public double Forward
		{
			get { return (double)GetValue(ForwardProperty); }
			set { SetValue(ForwardProperty, value); }
		}

		public static readonly DependencyProperty ForwardProperty = DependencyProperty.Register("Forward", typeof(double), typeof(MetalBall), new UIPropertyMetadata(default(double), PixelShaderConstantCallback(12)));
		
		public double WidthStretch
		{
			get { return (double)GetValue(WidthStretchProperty); }
			set { SetValue(WidthStretchProperty, value); }
		}
		/// <summary>
		/// Registers c13 and c14 default to 1.0, which equals a setting of 100 percent in
		/// EffectView.
		/// </summary>
		public static readonly DependencyProperty WidthStretchProperty = DependencyProperty.Register("WidthStretch", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(13)));
		
		public double HeightStretch
		{
			get { return (double)GetValue(HeightStretchProperty); }
			set { SetValue(HeightStretchProperty, value); }
		}
		
		public static readonly DependencyProperty HeightStretchProperty = DependencyProperty.Register("HeightStretch", typeof(double), typeof(MetalBall), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(14)));
	}
}
