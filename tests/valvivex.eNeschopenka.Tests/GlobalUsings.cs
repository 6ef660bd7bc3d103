// 021's reader of the initialize document is built once, in 023 (021 names it plainly through its own global using).
global using InitializeDocW = valvivex.interaction.InitializeDocW;
