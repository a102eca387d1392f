/*
 * Contract exposing a directory path; LocalCrudCnn creates its SQLite database file there.
 */
namespace Calvinix.Interface
{
    public interface ILocalDB
    {
        string directorio { get; }
    }
}
