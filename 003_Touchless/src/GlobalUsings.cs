global using Touchless.Vision.Camera;
