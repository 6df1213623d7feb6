/*
 * Namespaces that files of the core and the game import but that hold no type those files use.
 * Declaring them lets the using directives resolve.
 */
namespace BoardComponents { }
namespace Elrivio.Tools { }
namespace Elrivio.Tools.UnityExtensions { }
namespace PRIDAZO.UTILS { }
namespace PRIDAZO.USECASES { }
namespace PRIDAZO.USECASES.CORE { }
namespace PelmeLio.Core.Utils { }
namespace ToscanaCore.CommercialConfiguration { }
namespace TweaksSystemInternal { }
namespace Pelmelio.Core.Animation { }
namespace Pelmelio.Core.AssetLocator { }
namespace Pelmelio.Core.Board.Actions { }
namespace Pelmelio.Core.BoardElement.Manager { }
namespace Pelmelio.Core.BoardElement.Tile { }
namespace Pelmelio.Core.Command { }
namespace Pelmelio.Core.Data.Factory { }
namespace Pelmelio.Core.Events { }
namespace Pelmelio.Core.Game { }
namespace Pelmelio.Core.Intefaces { }
namespace Pelmelio.Core.Interface { }
namespace Pelmelio.Core.Interfaces { }
namespace Pelmelio.Core.Localization { }
namespace Pelmelio.Core.Manager { }
namespace Pelmelio.Core.Managers { }
namespace Pelmelio.Core.Providers { }
namespace Pelmelio.Core.Services { }
namespace Pelmelio.Core.TimerEffect { }
namespace Pelmelio.Core.UI { }
namespace Pelmelio.Core.VFX { }
namespace Pelmelio.Events { }
namespace Pelmelio.LevelEditor.Managers { }
namespace Pelmelio.MAgent { }
namespace Pelmelio.Managers { }
namespace Pelmelio.Menu.Managers { }
namespace Pelmelio.Menu.Services { }
namespace Pelmelio.Serialization.Logic { }
namespace Pelmelio.Serialization.Types { }
namespace Pelmelio.Services { }
namespace Pelmelio.Utilities { }

namespace Pelmelio.LevelSystem
{
    /// <summary>The colour a tile has when it has none (MatchesFinderByTiles).</summary>
    public static class TilesColor
    {
        public const Pelmelio.Core.Types.TileColorType NONE = Pelmelio.Core.Types.TileColorType.None;
    }
}
