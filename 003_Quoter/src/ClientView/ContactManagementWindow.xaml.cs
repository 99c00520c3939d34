/*
 * Dialog that shows a ContactManagementViewModel. On first load it fetches contacts when the model
 * has a positive client id and an empty list. It closes with DialogResult taken from Confirmed
 * when the model raises RequestClose, and Cancel closes it with false.
 */
#nullable enable
using System;
using System.Windows;

namespace Quoter.ClientView;

public partial class ContactManagementWindow : Window
{
    private ContactManagementViewModel? ViewModel => DataContext as ContactManagementViewModel;

    public ContactManagementWindow(ContactManagementViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += OnRequestClose;
        Loaded += OnWindowLoaded;
    }

    private async void OnWindowLoaded(object sender, RoutedEventArgs e)
    {
        if (ViewModel != null && ViewModel.ClientId > 0 && ViewModel.Contacts.Count == 0)
        {
            await ViewModel.LoadContactsAsync();
        }
    }

    private void OnRequestClose(object? sender, EventArgs e)
    {
        DialogResult = ViewModel?.Confirmed ?? false;
        Close();
    }

    private void OnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
