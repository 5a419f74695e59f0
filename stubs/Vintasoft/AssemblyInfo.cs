[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Vintasoft.Twain")]
