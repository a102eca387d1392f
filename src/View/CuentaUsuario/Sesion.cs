using System.Collections.Generic;

namespace Calvinix.View.CuentaUsuario
{
    public class Sesion
    {
        public string Modelo { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Kept as text, not parsed into a date.
        /// </summary>
        public string Timestamp { get; set; }
        public string ModeloCelular { get; set; }
        public string Token { get; set; }
    }

    public class SesionID
    {
        /// <summary>
        /// Null until assigned, so check for null before counting.
        /// </summary>
        public List<Sesion> Sesion { get; set; }
    }
}
