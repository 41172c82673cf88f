// Stand-in for the XNA Framework 1.0 models: a loaded model has one bone and no meshes, and models
// are not drawn.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class ModelBone
    {
        public int Index;
    }

    public class ModelMesh
    {
        public readonly List<BasicEffect> Effects = new List<BasicEffect>();
        public readonly ModelBone ParentBone = new ModelBone();

        public void Draw() { }
    }

    public class Model
    {
        public readonly List<ModelBone> Bones = new List<ModelBone>();
        public readonly List<ModelMesh> Meshes = new List<ModelMesh>();

        internal Model() { Bones.Add(new ModelBone()); }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] transforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                transforms[i] = Matrix.Identity;
            }
        }
    }
}
