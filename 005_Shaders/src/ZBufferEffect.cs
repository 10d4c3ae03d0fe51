/*
 * Wraps a compiled pixel shader as a WPF effect with one brush input at sampler register 0 and
 * four double factors at constant registers 0 to 3. Changes to any of these properties flow
 * through WPF's property system into the shader. Each factor is coerced so that assignments
 * outside 0 to 1 are discarded and the previous value is kept.
 */
namespace Shaders
{
    using System;
    using System.Windows;
    using System.Windows.Media.Effects;

    public class ZBufferEffect : ShaderEffect
    {
        // Shader declaration
        private static PixelShader pixelShader = new PixelShader() { UriSource = new Uri("pack://application:,,,/Shaders;component/ZBufferEffect.ps") };

        public ZBufferEffect()
        {
            // The static PixelShader is shared by every ZBufferEffect, so its .ps resource is
            // referenced once for the type.
            PixelShader = pixelShader;
            // These calls push the initial values (a null brush and 0.0 factors) to the shader
            // registers. Without them, the registers would stay unset until each property changed.
            UpdateShaderValue(InputProperty);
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

        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ZBufferEffect), 0);

        /// <summary>
        /// The register indices 0 to 3 for R, G, B and A must match the constants declared in the
        /// compiled shader. Reordering them would feed the wrong factor to each register.
        /// </summary>
        public static readonly DependencyProperty RFactorProperty = DependencyProperty.Register("RFactor", typeof(double), typeof(ZBufferEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0), CoerceRFactor));

        public static readonly DependencyProperty GFactorProperty = DependencyProperty.Register("GFactor", typeof(double), typeof(ZBufferEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1), CoerceGFactor));

        public static readonly DependencyProperty BFactorProperty = DependencyProperty.Register("BFactor", typeof(double), typeof(ZBufferEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2), CoerceBFactor));

        public static readonly DependencyProperty AFactorProperty = DependencyProperty.Register("AFactor", typeof(double), typeof(ZBufferEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(3), CoerceAFactor));

        // Coerce value callbacks, to limit values range

        private static object CoerceRFactor(DependencyObject d, object value)
        {
            ZBufferEffect effect = (ZBufferEffect)d;
            double factor = (double)value;
            // Out-of-range values return the current RFactor, so assigning 1.5 while RFactor is
            // 0.2 leaves 0.2. NaN fails both comparisons and passes through.
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.RFactor;
            }
            return factor;
        }
        
        private static object CoerceGFactor(DependencyObject d, object value)
        {
            // Same rule as CoerceRFactor, applied to GFactor.
            ZBufferEffect effect = (ZBufferEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.GFactor;
            }
            return factor;
        }
        
        private static object CoerceBFactor(DependencyObject d, object value)
        {
            // Same rule as CoerceRFactor, applied to BFactor.
            ZBufferEffect effect = (ZBufferEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.BFactor;
            }
            return factor;
        }
        
        private static object CoerceAFactor(DependencyObject d, object value)
        {
            // Same rule as CoerceRFactor, applied to AFactor. For example, assigning 2.0 while
            // AFactor is 1.0 leaves 1.0.
            ZBufferEffect effect = (ZBufferEffect)d;
            double factor = (double)value;
            if (factor < 0.0 || factor > 1.0)
            {
                return effect.AFactor;
            }
            return factor;
        }
    }
}
