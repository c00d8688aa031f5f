/*
 * A user control that creates a WordModel, places its WordOcx control in the host element and uses
 * the model as its data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.MsWord;

/// <summary>
/// MsWord.xaml 的交互逻辑
/// </summary>
public partial class MsWord : UserControl
{
    public WordModel Model;

    public MsWord()
    {
        
        InitializeComponent();
        this.Model = new WordModel();
        host.Child = Model.Word;
        this.DataContext = Model;
    }
}
