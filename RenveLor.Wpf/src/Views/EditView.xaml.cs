/*
 * Reports use of the edit panel's commands to an analytics service. Each reporting click handler
 * sends one event with the same edit-panel category, an action for the command group (resize,
 * flip, align, distribute, overlap, fit text, convert to path) and a label for the variant. No
 * handler here changes the document; each one only reports a count of 1 per click. The service is
 * resolved once in the constructor, after InitializeComponent, and every reporting handler reads
 * that field, so it must be set before any of them runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
    public partial class EditView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {

        /// <summary>
        /// Shared analytics sink for every reporting handler below; it is assigned once in the
        /// constructor and not reassigned anywhere in this class.
        /// </summary>
        private RenveLor.Core.Services.IGoogleAnalyticsService gaService;

        public EditView()
        {
            // The visual tree is built first, so the field below is still null while
            // InitializeComponent runs; a handler that reports must not be raised during that
            // call.
            InitializeComponent();

            // Taken from the CDI container rather than passed in, because WPF creates the view
            // through its parameterless constructor.
            this.gaService = RenveLor.Core.Models.CDI.Resolve<Core.Services.IGoogleAnalyticsService>();
        }

        private void CheckBoxMaintainAspectRatio_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBoxMaintainAspectRatio_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void ButtonResize_Click(object sender, RoutedEventArgs e)
        {
            // Resize has no variant, so it sends no label text and only the action identifies the
            // event; the value 1 counts one click.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Resize
                                            , ""
                                            , 1
                                            );
        }

        private void buttonHorizontal_Click(object sender, RoutedEventArgs e)
        {

            // Both flip handlers share the Flip action and differ only in their label, so reports
            // can count flips together and then split them by direction, for example Horizontal
            // versus Vertical.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Flip
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Horizontal
                                            , 1
                                            );
        }

        private void buttonVertical_Click(object sender, RoutedEventArgs e)
        {
            // Same Flip action as the horizontal handler, with the Vertical label as the only
            // difference.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Flip
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Vertical
                                            , 1
                                            );
        }
        private void buttonAlignLeft_Click(object sender, RoutedEventArgs e)
        {

            // The six align handlers all send the Align action. Left, Center and Right label the
            // horizontal choices, while Top, Middle and Bottom label the vertical ones, so Center
            // and Middle must not be swapped when new buttons are added.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Left
                                            , 1
                                            );
        }

        private void buttonAlignCenter_Click(object sender, RoutedEventArgs e)
        {

            // Horizontal centring reports the Center label, which stays distinct from the Middle
            // label used for vertical centring.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Center
                                            , 1
                                            );
        }

        private void buttonAlignRight_Click(object sender, RoutedEventArgs e)
        {

            // Right completes the horizontal set of align labels, after Left and Center.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Right
                                            , 1
                                            );
        }

        private void buttonAlignTop_Click(object sender, RoutedEventArgs e)
        {

            // Top is the first of the vertical align labels, used alongside Middle and Bottom.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Top
                                            , 1
                                            );
        }

        private void buttonAlignBottom_Click(object sender, RoutedEventArgs e)
        {

            // Bottom is the last of the vertical align labels, after Top and Middle.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Bottom
                                            , 1
                                            );
        }

        private void buttonAlignMiddle_Click(object sender, RoutedEventArgs e)
        {

            // Vertical centring reports Middle, not Center, which keeps the two centring axes
            // apart in the collected data.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Align
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Middle
                                            , 1
                                            );
        }

        private void buttonFillPage_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonDistributeHorizontal_Click(object sender, RoutedEventArgs e)
        {

            // The two distribute handlers share the Distribute_Objects action, and their labels
            // name the axis along which objects are spread.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Distribute_Objects
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Distribute_Horizontal
                                            , 1
                                            );
        }

        private void buttonDistributeVertical_Click(object sender, RoutedEventArgs e)
        {
            // Same Distribute_Objects action as the horizontal handler, labelled for the vertical
            // axis.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Distribute_Objects
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Distribute_Vertical
                                            , 1
                                            );
        }

        private void buttonPathfinderCombining_Click(object sender, RoutedEventArgs e)
        {

            // The overlap handlers send the Overlap action, but their labels do not follow the
            // button names: Combining reports Weld, Delete reports Divide, OverlapDelete reports
            // RemoveOverlapped and Cut reports Subtract. This mapping must be kept when a button
            // is renamed.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Overlap
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Weld
                                            , 1
                                            );
        }

        private void buttonPathfinderDelete_Click(object sender, RoutedEventArgs e)
        {
            // The Delete button is reported under the Divide label, not under a label that matches
            // its own name.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Overlap
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Divide
                                            , 1
                                            );
        }

        private void buttonPathfinderOverlapDelete_Click(object sender, RoutedEventArgs e)
        {
            // OverlapDelete is reported as RemoveOverlapped, within the same Overlap action.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Overlap
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_RemoveOverlapped
                                            , 1
                                            );
        }

        private void buttonPathfinderCut_Click(object sender, RoutedEventArgs e)
        {

            // The Cut button is reported under the Subtract label.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_Overlap
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GALabel_Subtract
                                            , 1
                                            );
        }

        private void buttonPathfinderCrop_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonPathFitting_Click(object sender, RoutedEventArgs e)
        {

            // The path-fitting button is counted under the FitText action, and like Resize it
            // sends no label text.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_FitText
                                            , ""
                                            , 1
                                            );
        }

        private void buttonConvertToShape_Click(object sender, RoutedEventArgs e)
        {

            // The convert-to-shape button is reported under the ConvertToPath action, with no
            // label, so this action alone identifies the event.
            this.gaService.TrackEvent(
                                            RenveLor.Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit
                                            , RenveLor.Core.Services.GoogleAnalyticsConsts.GAAction_ConvertToPath
                                            , ""
                                            , 1
                                            );
        }
    }
}
