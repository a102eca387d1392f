/*
 * Lets the user choose a four-character PIN by typing it twice, then stores it for the current
 * account. Two TextChanged handlers cap each field at four characters and enable the agregar
 * button only when both fields hold the same four characters. The agregar click then writes the
 * PIN, optionally after deleting the previous one, depending on the static origen flag.
 */
using System;
using System.Collections.Generic;

using Calvinix.Interface;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPIN : ContentPage
    {
        /// <summary>
        /// Static, so every SetPIN page shares one value, and each new page overwrites it in its
        /// constructor.
        /// </summary>
        public static bool origen { get; set; }
        public SetPIN(bool state)
        {         
            InitializeComponent();
            origen = state;
        }
        private void agregar_Clicked(object sender, EventArgs e)
        {
            using (LocalCrudCnn cnn = new LocalCrudCnn())
            {
                // When origen is true, the existing login PIN is deleted before the new one is
                // written.
                if (origen)
                {
                    cnn.DelLoginPIN("true",constant.accountID);
                }
                // The text is parsed as an int, so a PIN such as 0123 is stored as 123.
                cnn.SetPINConfigTable(int.Parse(EntryPIN.Text),constant.accountID);
                ConfigTableModel.PinDefined = true;
                // This removes the page directly, while Cancelar_Clicked pops the navigation
                // stack.
                Navigation.RemovePage(this);
            }
        }
        private void RepitPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This check runs only at exactly four characters; any shorter length falls to the
            // else branch and disables agregar.
            if (e.NewTextValue.Length == 4)
            {
                if (RepitPIN.Text.Equals(EntryPIN.Text))
                {
                    stado.Text = "Correcto";
                    stado.TextColor = Color.Green;
                    agregar.IsEnabled = true;
                }
                else
                {
                    stado.Text = "Los PIN no coinciden porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
            else if (e.NewTextValue.Length > 4)
            {
                string texto = RepitPIN.Text;
                // Trimming to four characters fires TextChanged again, so that second event does
                // the comparison.
                RepitPIN.Text = texto.Remove(texto.Length - 1);
            }
            else
            {
                stado.Text = "Los PIN no coinciden porfavor verifique";
                stado.TextColor = Color.Red;
                agregar.IsEnabled = false;
            }
        }
        private void EntryPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length == 4)
            {
                if (EntryPIN.Text.Equals(RepitPIN.Text))
                {
                    stado.Text = "Correcto";
                    stado.TextColor = Color.Green;
                    agregar.IsEnabled = true;
                }
                else
                {
                    stado.Text = "Los PIN no coinciden porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
            else if (e.NewTextValue.Length > 4)
            {
                string texto = EntryPIN.Text;
                EntryPIN.Text = texto.Remove(texto.Length - 1);
            }
            else
            {
                stado.Text = "Los PIN no coinciden porfavor verifique";
                stado.TextColor = Color.Red;
                agregar.IsEnabled = false;
            }
        }
        private void EntryPIN_Focused(object sender, FocusEventArgs e)
        {
            // Clearing this field fires EntryPIN_TextChanged with empty text, while RepitPIN keeps
            // its value.
            EntryPIN.Text = "";
            stado.Text = "Los PIN no coinciden porfavor verifique";
            stado.TextColor = Color.Red;
            agregar.IsEnabled = false;
        }

        private async void Cancelar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
