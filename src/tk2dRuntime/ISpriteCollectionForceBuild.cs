namespace tk2dRuntime
{
    // When UI / SpriteCollection get unloaded, they don't know that their latent data
    // will be rebuilt later, and that their defunct references will mess up the forced
    // sprite DGUI and other fun stuff

    public interface ISpriteCollectionForceBuild
    {
        /// <summary>
        /// Lets a collection being rebuilt find the objects that refer to it, so only those get
        /// rebuilt.
        /// </summary>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}
