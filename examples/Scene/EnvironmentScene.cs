using UnityEngine;

// Builds what a scene holds for the environment builders: the DataCore with its services on the web API,
// an Environment root and the TrainingEnvBuild that starts the build in its Start
public static class EnvironmentScene
{
    public static TrainingEnvBuild Build(string web)
    {
        // another scene's DataCore and services are reused
        GameObject Core = DataCore.GetCore();
        EditorScene.Need<ARDIServer>(Core).WebServerURL = web;
        EditorScene.Need<InteractionSystem>(Core);
        EditorScene.Need<DynamicServerSource>(Core);

        TrainingEnvBuild Builder = new GameObject("Builder").AddComponent<TrainingEnvBuild>();
        Builder.Environment = new GameObject("Environment");
        return Builder;
    }

    // The optimised pass over the built assets. Nothing in the build calls it: the host does, once the build
    // has logged "Environment Built". The editor's Builder does it when the editor's scene is there.
    public static OptimisedEnvBuild Optimise()
    {
        EditorMode[] Ed = Object.FindObjectsOfType<EditorMode>();
        OptimisedEnvBuild O = Ed.Length > 0 && Ed[0].Builder != null ? Ed[0].Builder : new GameObject("Optimiser").AddComponent<OptimisedEnvBuild>();
        O.Scene_BuildOptimisedVer();
        return O;
    }
}
