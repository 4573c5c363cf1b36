/*
 * Base for popups that animate themselves out through Dissapear.
 */
using System.Threading.Tasks;
using LayersAppV3.Pages;

namespace LayersAppV3.Controls.Popups
{
    public abstract class PopUpBasePage : BasePage
    {
        public abstract Task Dissapear();
    }
}
