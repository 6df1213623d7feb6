/*
 * Turns board events into sound effects by posting the configured event names to the
 * SoundEventDispatcher. Start subscribes to static events on Match3BoardElement and DefaultTile,
 * and OnDestroy removes the same handlers. Because those events are static, each Sound instance
 * plays its sound for every element or tile that raises them, not only for its own element.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using Pelmelio.Sounds;

namespace Pelmelio.Core.BoardComponent
{
    public class Sound : BoardElementComponent
    {
        /// <summary>
        /// Each name is posted to the dispatcher as-is, with no check for null or empty.
        /// </summary>
        public string destroySound;
        public string tapFailSound;
        public string tapSound;
        public string spawnSound;
        public string hitSound;

        protected override void Start()
        {
            base.Start();
            Match3BoardElement.OnAnyElementDestroyed += Match3BoardElement_OnAnyElementDestroyed;
            Match3BoardElement.OnStartElementHit += Match3BoardElement_OnStartElementHit;
            DefaultTile.OnTileTap += DefaultTile_OnTileTap;
            DefaultTile.OnTileTapFail += DefaultTile_OnTileTapFail;
            DefaultTile.OnAnyTileAttachedToBoard += DefaultTile_OnAnyTileAttachedToBoard;
        }

        private void DefaultTile_OnAnyTileAttachedToBoard(DefaultTile obj)
        {
            PlaySoundEffect(spawnSound);
        }

        private void DefaultTile_OnTileTapFail(DefaultTile obj)
        {
            PlaySoundEffect(tapFailSound);
        }

        private void DefaultTile_OnTileTap(DefaultTile obj)
        {
            PlaySoundEffect(tapSound);
        }

        private void Match3BoardElement_OnStartElementHit(Match3BoardElement obj)
        {
            PlaySoundEffect(hitSound);
        }

        /// <summary>
        /// Unsubscribing from the static events is needed because they would otherwise keep calling
        /// handlers on this destroyed instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Match3BoardElement.OnAnyElementDestroyed -= Match3BoardElement_OnAnyElementDestroyed;
            Match3BoardElement.OnStartElementHit -= Match3BoardElement_OnStartElementHit;
            DefaultTile.OnTileTap -= DefaultTile_OnTileTap;
            DefaultTile.OnTileTapFail -= DefaultTile_OnTileTapFail;
            DefaultTile.OnAnyTileAttachedToBoard -= DefaultTile_OnAnyTileAttachedToBoard;
        }

        private void Match3BoardElement_OnAnyElementDestroyed(Match3BoardElement obj)
        {
            PlaySoundEffect(destroySound);
        }

        public virtual void PlaySoundEffect(string soundName)
        {
            Singleton<SoundEventDispatcher>.Instance.PostEvent(soundName);
        }
    }
}
