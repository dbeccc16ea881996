/*
 * Serves the shared context's text modules filtered by TypeInternal, returning an empty array when
 * the context holds none.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using System.Collections.Generic;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    public class TextModulesViewModel : ViewModelBase
    {
        public string TypeInternal { get; set; }

        public IEnumerable<TextModule> TextModules
        {
            get
            {
                if (Context.TextModules == null)
                {
                    return new TextModule[0];
                }

                // Modules with a null or blank type match any TypeInternal, and the filter is
                // built anew on each read.
                return Context.TextModules.Where(x => x.TypeInternal == TypeInternal || string.IsNullOrWhiteSpace(x.TypeInternal));
            }
        }
    }
}
