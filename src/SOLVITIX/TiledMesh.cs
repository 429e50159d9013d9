/*
 * Remaps a mesh's UVs so that it shows one tile of a texture atlas. Init turns pixel sizes into UV
 * fractions, then scales the mesh's current UVs down to a single tile and keeps them as base UVs.
 * ChangeTexture shifts those base UVs by whole-tile steps for the given indices and writes them
 * back. Init has to run before either ChangeTexture overload, and Free drops the stored
 * references.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class TiledMesh
    {
        [System.Serializable]
        public struct Data
        {
            public float mAtlasWidth;
            public float mAtlasHeight;
            public float mTileWidth;
            public float mTileHeight;
            public float mTileWidthInAtlas;
            public float mTileHeightInAtlas;
        }

        float mTileSizeX;
        float mTileSizeY;
        float mTileOffX;
        float mTileOffY;

        Mesh mMesh;
        Vector3[] mVertices;
        Vector2[] mDefUV;
        Vector2[] mNewUV;

        public void Init(Data _data, Mesh _mesh)
        {
            // Example: an atlas 512 wide with 64-pixel tiles gives a size of 0.125. A step of 64
            // in the atlas is also 0.125, so x index 3 shifts u by 0.375.
            mTileSizeX = _data.mTileWidth / _data.mAtlasWidth;
            mTileSizeY = _data.mTileHeight / _data.mAtlasHeight;
            mTileOffX = _data.mTileWidthInAtlas / _data.mAtlasWidth;
            mTileOffY = _data.mTileHeightInAtlas / _data.mAtlasHeight;

            mMesh = _mesh;
            mVertices = mMesh.vertices;
            mDefUV = new Vector2[mVertices.Length];

            for (int i = 0; i < mVertices.Length; i++)
            {
                // Base UVs are the mesh's original UVs scaled into one tile, with no offset added
                // yet.
                mDefUV[i] = new Vector2(mMesh.uv[i].x * mTileSizeX, mMesh.uv[i].y * mTileSizeY);
            }

            mNewUV = new Vector2[mVertices.Length];
        }

        public void Free()
        {
            mMesh = null;
            mVertices = null;
            mDefUV = null;
            mNewUV = null;
        }

        public void ChangeTexture(int _xindex, int _yindex)
        {
            for (int i = 0; i < mVertices.Length; i++)
            {
                // The same scratch array is refilled on each call rather than allocated again.
                mNewUV[i].Set(mDefUV[i].x + (mTileOffX * _xindex), mDefUV[i].y + (mTileOffY * _yindex));
            }

            mMesh.uv = mNewUV;
        }

        public void ChangeTexture(Mesh _mesh, int _xindex, int _yindex)
        {
            for (int i = 0; i < mVertices.Length; i++)
            {
                // Uses the base UVs and vertex count taken from the mesh given to Init, then
                // writes them to _mesh.
                mNewUV[i].Set(mDefUV[i].x + (mTileOffX * _xindex), mDefUV[i].y + (mTileOffY * _yindex));
            }

            _mesh.uv = mNewUV;
        }

        /// <summary>
        /// Does the same calculation in one stateless call, using the given mesh's current UVs each
        /// time.
        /// </summary>
        public static Vector2[] GetUV(Mesh _mesh, float _tileW, float _tileH, float _atlasW, float _atlasH, float _imgW, float _imgH, int _xindex, int _yindex)
        {
            float tileSizeX = _tileW / _atlasW;
            float tileSizeY = _tileH / _atlasH;
            float tileOffX = _imgW / _atlasW;
            float tileOffY = _imgH / _atlasH;

            Vector3[] vertices = _mesh.vertices;
            Vector2[] uv = new Vector2[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                uv[i].Set((_mesh.uv[i].x * tileSizeX) + (tileOffX * _xindex),
                (_mesh.uv[i].y * tileSizeY) + (tileOffY * _yindex));
            }

            return uv;
        }
    }
}
