namespace Calvinix
{
    public class state
    {	// Verificar si esta activado el Block
		/// <summary>
		/// Static flag shared app-wide; false until set.
		/// </summary>
		public static bool setPinState { get; set; }


	}
}
