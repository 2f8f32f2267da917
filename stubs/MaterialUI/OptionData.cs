// Stand-in for the MaterialUI asset: the options of a dropdown or menu (OptionData,
// OptionDataList) and IOptionDataListContainer, implemented by objects that hold such a list.
using System;
using System.Collections.Generic;

namespace MaterialUI
{
    [Serializable]
    public class OptionData
    {
        public string text;
        public ImageData imageData;
        public Action onOptionSelected;

        public OptionData()
        {
        }

        public OptionData(string text, ImageData imageData = null, Action onOptionSelected = null)
        {
            this.text = text;
            this.imageData = imageData;
            this.onOptionSelected = onOptionSelected;
        }
    }

    [Serializable]
    public class OptionDataList
    {
        public List<OptionData> options = new List<OptionData>();
    }

    public interface IOptionDataListContainer
    {
        OptionDataList optionDataList { get; set; }
    }
}
