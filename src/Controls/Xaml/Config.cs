/*
 * XAML markup extension that reads the terminal parameter named by Parametro from
 * TerminalParams.Instance and returns it in the shape picked by Tipo. That shape is a string, a
 * number, a boolean, one element of a boolean array, or a star or absolute GridLength. String is
 * the enum's first member, so an unset Tipo reads a string, and the fallback after the switch also
 * reads a string.
 */
using System;
using Xamarin.Forms.Xaml;
using A;
using commerce.Terminal;

namespace commerce.Controls.Xaml
{
    public class Config : IMarkupExtension
    {
        public string Parametro { get; set; }
        public bool BoolInverter { get; set; }
        public ConfigReturnType Tipo { get; set; }
        public int Indice { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            switch(Tipo)
            {
                case ConfigReturnType.String:
                    {
                        return TerminalParams.Instance.getString(Parametro);
                    }
                case ConfigReturnType.Integer:
                    {
                        return TerminalParams.Instance.getInt(Parametro);
                    }
                case ConfigReturnType.Double:
                    {
                        return TerminalParams.Instance.getDouble(Parametro);
                    }
                case ConfigReturnType.Decimal:
                    {
                        return TerminalParams.Instance.getDecimal(Parametro);
                    }
                case ConfigReturnType.Boolean:
                    {
                        // XOR with BoolInverter flips the value read when BoolInverter is set: a
                        // read of true with BoolInverter true yields false, and a read of false
                        // yields true.
                        return BoolInverter ^ TerminalParams.Instance.getBoolean(Parametro, false);
                    }
                case ConfigReturnType.BooleanArray:
                    {
                        // Indice picks one element of the array read for Parametro, and the same
                        // inversion then applies to that element.
                        return BoolInverter ^ TerminalParams.Instance.getBooleanArray(Parametro)[Indice];
                    }
                case ConfigReturnType.GridLengthPercent:
                    {
                        // The Star unit makes the value a proportional share, so 2 becomes 2* and
                        // takes twice the space of a 1* column.
                        return new Xamarin.Forms.GridLength(TerminalParams.Instance.getDouble(Parametro),Xamarin.Forms.GridUnitType.Star);
                    }
                case ConfigReturnType.GridLengthAbsolute:
                    {
                        return new Xamarin.Forms.GridLength(TerminalParams.Instance.getDouble(Parametro), Xamarin.Forms.GridUnitType.Absolute);
                    }
            }
            return TerminalParams.Instance.getString(Parametro);
        }

        public enum ConfigReturnType
        {
            String, Integer, Double, Decimal, Boolean, BooleanArray,GridLengthPercent,GridLengthAbsolute
        }
    }
}
