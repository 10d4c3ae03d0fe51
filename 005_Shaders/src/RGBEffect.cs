/*
 * Wraps a compiled pixel shader as a WPF effect with two brush inputs and four double factors. The
 * brushes map to sampler registers 0 and 1 and the factors to constant registers 0 to 3, so WPF's
 * property system pushes every property change into the shader. Each factor goes through a coerce
 * callback that keeps it within 0 to 1 by rejecting out-of-range assignments instead of clamping
 * them.
 */
namespace Shaders
{
    using System;
    using System.Windows;
    using System.Windows.Media.Effects;

    public class RGBEffect : ShaderEffect
    {
        // Shader declaration
        private static PixelShader pixelShader = new PixelShader() { UriSource = new Uri("pack://application:,,,/Shaders;component/RGBEffect.ps") };

        public RGBEffect()
        {
            // Every RGBEffect shares the one static PixelShader, so the shader object is created
            // once per type rather than once per instance.
            PixelShader = pixelShader;
            // UpdateShaderValue sends each property's current value, here the unset brushes and
            // the 0.0 defaults, to its register. Without these calls a register would get no value
            // until its property first changed.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(Input2Property);
            UpdateShaderValue(RFactorProperty);
            UpdateShaderValue(GFactorProperty);
            UpdateShaderValue(BFactorProperty);
            UpdateShaderValue(AFactorProperty);
        }

        // Dependency properties backing

        public System.Windows.Media.Brush Input
        {
            get { return (System.Windows.Media.Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public System.Windows.Media.Brush Input2
        {
            get { return (System.Windows.Media.Brush)GetValue(Input2Property); }
            set { SetValue(Input2Property, value); }
        }

        public double RFactor
        {
            get { return (double)GetValue(RFactorProperty); }
            set { SetValue(RFactorProperty, value); }
        }

        public double GFactor
        {
            get { return (double)GetValue(GFactorProperty); }
            set { SetValue(GFactorProperty, value); }
        }

        public double BFactor
        {
            get { return (double)GetValue(BFactorProperty); }
            set { SetValue(BFactorProperty, value); }
        }

        public double AFactor
        {
            get { return (double)GetValue(AFactorProperty); }
            set { SetValue(AFactorProperty, value); }
        }

        // Property Metadata

        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(RGBEffect), 0);

        /// <summary>
        /// Input2 is read from sampler register 1 and Input from register 0, so the shader samples
        /// two brushes.
        /// </summary>
        public static readonly DependencyProperty Input2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Input2", typeof(RGBEffect), 1);

        /// <summary>
        /// PixelShaderConstantCallback(0) binds RFactor to constant register c0, and G, B and A use
        /// c1 to c3 in order. This must match the register layout compiled into the .ps file. The
        /// 0.0 default lies inside the coerced range.
        /// </summary>
        public static readonly DependencyProperty RFactorProperty = DependencyProperty.Register("RFactor", typeof(double), typeof(RGBEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0), CoerceRFactor));

        public static readonly DependencyProperty GFactorProperty = DependencyProperty.Register("GFactor", typeof(double), typeof(RGBEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1), CoerceGFactor));

        public static readonly DependencyProperty BFactorProperty = DependencyProperty.Register("BFactor", typeof(double), typeof(RGBEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2), CoerceBFactor));

        public static readonly DependencyProperty AFactorProperty = DependencyProperty.Register("AFactor", typeof(double), typeof(RGBEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(3), CoerceAFactor));

        

        // Coerce value callbacks, to limit values range

        private static object CoerceRFactor(DependencyObject d, object value)
        {
            // Returns the current RFactor instead of a clamped value. With RFactor at 0.5,
            // assigning 1.2 yields 0.5, so both the property and the register keep 0.5.
            RGBEffect effect = (RGBEffect)d;
            double factor = (double)value;
            // The bounds 0.0 and 1.0 are accepted. NaN fails both comparisons and is returned
            // unchanged.
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.RFactor;
            }
            return factor;
        }
        
        private static object CoerceGFactor(DependencyObject d, object value)
        {
            // Same rule as CoerceRFactor: an out-of-range GFactor keeps its current value.
            RGBEffect effect = (RGBEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.GFactor;
            }
            return factor;
        }
        
        private static object CoerceBFactor(DependencyObject d, object value)
        {
            // An out-of-range BFactor keeps its current value, and 0.0 to 1.0 passes through.
            RGBEffect effect = (RGBEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.BFactor;
            }
            return factor;
        }
        
        private static object CoerceAFactor(DependencyObject d, object value)
        {
            // An out-of-range AFactor keeps its current value. With AFactor at 0.3, assigning -0.2
            // leaves 0.3.
            RGBEffect effect = (RGBEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.AFactor;
            }
            return factor;
        }
    }
}
