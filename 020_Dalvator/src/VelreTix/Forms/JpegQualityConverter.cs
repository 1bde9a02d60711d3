/*
 * Converts a JPEG quality value between an int and a display string, appending " - ПРО" above 80
 * and stripping it when parsing, e.g. 90 ↔ "90 - ПРО".
 */
using System;

namespace VelreTix.Forms {
    internal class JpegQualityConverter {
        int _item;

        public JpegQualityConverter(string item) {
            item = item.Replace(" - ПРО", "");
            _item = Convert.ToInt32(item.ToString());
        }
        public JpegQualityConverter(int item) {
            _item = item;
        }

        internal int ToInt() {
            return _item;
        }

        public override string ToString() {
            if (_item <= 80) {

                return string.Format($"{_item}");
            }
            else {
                return string.Format($"{_item} - ПРО"); ;
            }
        }
    }
}
