/*
 * Extends the WPF template column with one extra Binding, which it only stores and hands back;
 * applying that binding is left to its callers.
 */
using SyreLio.ErrorMapping.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.ErrorMapping.View
{
    public class MyDataGridTemplateColumn : DataGridTemplateColumn
    {
          /// <summary>
          /// Stays null until MyBinding is set.
          /// </summary>
          Binding _myBinding;
          public Binding MyBinding
          {
              get
              {
                  return _myBinding;
              }
              set
              {
                  _myBinding = value;
              }

          }
    }
}
