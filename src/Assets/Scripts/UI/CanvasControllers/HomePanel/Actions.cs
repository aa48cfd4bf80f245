// Namespace imported by HomePanelController (using Actions;); no type is declared in it.
namespace Actions
{
}
