/*
 * Handler signature receiving the UpdateSource that triggered a page update.
 */
namespace SyreLio.Tuner.Model
{
    public delegate void UpdatePageHandler(UpdateSource source);
}
