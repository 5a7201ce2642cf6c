-- Sample of the Cosmos addon itself: it defines the function the others call.
function Cosmos_RegisterConfiguration(id, type, name, description)
	CosmosConfig[id] = name;
end

CosmosConfig = {};
RegisterConfiguration = Cosmos_RegisterConfiguration
