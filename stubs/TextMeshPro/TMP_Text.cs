// Stand-in for TextMesh Pro (TMPro) texts: they hold their text and colour; SetText formats numbers the TMP way.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public int maxVisibleCharacters = 99999;

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }

        // "{0}" prints the number, "{0:2}" with 2 decimals; any other format is .NET's.
        public void SetText(string sourceText, params float[] args)
        {
            text = Regex.Replace(sourceText, @"\{(\d+)(?::([^}]*))?\}", m =>
            {
                var format = m.Groups[2].Value;
                return args[int.Parse(m.Groups[1].Value)].ToString(int.TryParse(format, out var decimals) ? "F" + decimals : format, CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
