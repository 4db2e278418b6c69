/*
 * Wraps a pixel shader loaded from the assembly resource Curver.ps as a WPF effect, with its Input
 * brush bound to sampler register 0. The static constructor builds one PixelShader that all
 * instances share; any exception from setting its source is swallowed, so the type still loads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace mivaVel.Effects
{
    public class CurvedEffect : ShaderEffect
    {
        static PixelShader m_shader;
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(CurvedEffect), 0);

        static CurvedEffect()
        {
			m_shader = new PixelShader();

            try
            {
                m_shader.UriSource = new Uri("/mivaVel;component/Resources/Shaders/Curver.ps", UriKind.Relative);
            }
            catch (Exception)
            {
            }
        }
		
        public CurvedEffect()
        {
            PixelShader = m_shader;
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
    }
}
