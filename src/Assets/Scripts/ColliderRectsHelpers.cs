// Namespace imported by ImageMappingUtilities (using ColliderRectsHelpers;); no type is declared in it.
namespace ColliderRectsHelpers
{
}
