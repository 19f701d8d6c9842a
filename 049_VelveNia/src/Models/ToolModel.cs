/*
 * Declares an empty model class whose constructor sets no state.
 */
using VelveNia.Common;
using VelveNia.ViewModels;
using VelveNia.Views;
using System.Windows.Threading;
using VelveNia.Utils;

namespace VelveNia.Models
{  
    class ToolModel
    {
        public ToolModel()
        {            
        }
    }
}
