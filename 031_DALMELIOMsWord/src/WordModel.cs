/*
 * A view model holding a WordOcx control. The constructor creates the control directly, without
 * change notification, while later assignments to Word raise a notification named Word through
 * SetProperty.
 */
extern alias fw;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Forms;
using WordOcx = fw::DALMELIO.Framework.WordOcx;

namespace DALMELIO.MsWord;

public class WordModel: ViewModel
{
    WordOcx _word;
    public WordOcx Word 
    { 
        get => _word; 
        set => SetProperty(ref _word, value, "Word"); 
    }

    public WordModel()
    {
        _word = new WordOcx();
    }

}
