/*
 * Dialog that checks a playlist name, passes a valid one to NewPlayListAct and then closes.
 */
using QuameNix.UI.Controls.Buttons;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelmeVan;

public partial class NewPlayListWindow : Window
{
    /// <summary>
    /// The validated name goes here; if nothing is assigned, Save only closes the window.
    /// </summary>
    public Action<string> NewPlayListAct;

    public NewPlayListWindow()
	{
		InitializeComponent();
	}

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // Drags the window by its body; the empty catch keeps a failed drag from
                // surfacing.
                DragMove();
            }
        }
        catch { }
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        try
        {

            var name = TitleName.Text;

            if (name.Length == 0)
            {
                MessageBox.Show("标题不能为空");
                return;
            }

            // Rejects ? \ * | < > : / and straight or curly opening quotes, so "a/b" fails while
            // "a b" passes.
            if (Regex.IsMatch(name, @"[?\\*|""“<>:/]"))
            {
                MessageBox.Show("名字不能含有? * : \" < > \\ / | ");
                return;
            }

            // This runs before Close, so a callback exception is shown below and the dialog stays
            // open.
            NewPlayListAct?.Invoke(name);

            Close();
        }
        catch (Exception err)
        {
            MessageBox.Show("保存错误" + err);
        }
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
