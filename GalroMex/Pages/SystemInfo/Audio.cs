/*
 * Shows the audio support category: each time the panel loads, its health and resource slots are
 * refilled with audio controls, and a helper reads wave output volume through winmm.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GalroMex.Pages.SystemInfo;

public partial class Audio : DockPanel
{
    [DllImport("winmm.dll")]
    public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

    public Audio()
    {
        InitializeComponent();
    }

    private void DockPanel_Loaded(object sender, RoutedEventArgs e)
    {
        // Clearing first keeps repeated Loaded events from stacking duplicate controls.
        spHealth.Children.Clear();
        spHealth.Children.Add(new Controls.ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.Audio));
        spResources.Children.Clear();
        spResources.Children.Add(new Controls.ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.Audio));
    }

    private void getAudioInfo()
    {
        try
        {
            waveOutGetVolume(IntPtr.Zero, out var dwVolume);
        }
        catch
        {
        }
        try
        {
            waveOutGetVolume(IntPtr.Zero, out var dwVolume);
            // The low 16 bits carry the left channel; 0xFFFF divided by 6553 gives 10 in integer
            // division.
            ushort leftVolume = (ushort)(dwVolume & 0xFFFFu);
            _ = leftVolume / 6553;
        }
        catch
        {
        }
    }
}
